/*
 * Lists the schedule's trips in a sortable, filterable view and opens dialogs to create, edit,
 * delete, bulk-edit and inspect the usage of trips. The list is bound to the document's trip
 * collection through its default collection view, and LoadListViewItemsSource rebinds it after
 * each change while carrying over the view's sort order and filter. A combo box picks one of the
 * predefined Trip predicates. A filter window built on the shared MultiFilter can install its own
 * predicate, which CollectionViewCollectionChanged detects and offers as an extra custom-filter
 * entry. After edits, the graphical elements are refreshed through the GlElements given to the
 * constructor, and window definitions are applied on first load and saved on closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues.Gui;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Help;
using Dradetro.WPF.UI.Controls;

namespace LanvoLor.GUI.Forms.Trips
{
    /// <summary>
    /// Interaction logic for TripsWindow.xaml
    /// </summary>
    public partial class TripsWindow : Window
    {
        /// <summary>
        /// Extra combo entry standing for a filter set from the filter window; it is added to and
        /// removed from cbxView as that filter appears or is cleared.
        /// </summary>
        ComboBoxItem _cbxItem;
        /// <summary>
        /// Index the custom entry takes when appended; CbxViewSelectionChanged maps index 9 to
        /// _customFilter, so the two must agree.
        /// </summary>
        int _cbxItemCustomFilterPosition;
        /// <summary>
        /// Kept across openings of the filter window, so its conditions persist; an empty Filters
        /// list means no custom filter is active.
        /// </summary>
        readonly MultiFilter _filter = new MultiFilter();
        /// <summary>
        /// Last predicate installed on the view by something other than this window, reapplied when
        /// the custom entry is chosen.
        /// </summary>
        Predicate<object> _customFilter;
        /// <summary>
        /// Guards the one-time setup in WindowLoaded.
        /// </summary>
        bool _isCreated = false;
        readonly GlDocument _glDocument;
        readonly GlElements _glElements;

        /// <summary>
        /// glElements must be non-null, since its document is read here and its refresh methods are
        /// called after every edit.
        /// </summary>
        public TripsWindow(GlElements glElements)
        {
            InitializeComponent();
            GLHelp.SetGLHelp(this, GLHelp.PageType.Trips);

            _glElements = glElements;
            _glDocument = glElements.GlWorld.GlDocument;

            // The alternating style together with AlternationCount 2 makes rows alternate between
            // two looks.
            fvListView.ItemContainerStyle = (Style)Application.Current.Resources["alternatingListViewItemStyle"];
            fvListView.AlternationCount = 2;
            // Pairs with ApplyGLWindowDefinitions in WindowLoaded so the same "trip" definitions
            // are saved on close.
            Closing += Window_Closing;
        }

        void SelectElement(Trip trip)
        {
            fvListView.SelectElement(trip);
        }

        /// <summary>
        /// Each filter predicate receives an item of the view and casts it to Trip, so an item of
        /// another type throws InvalidCastException.
        /// </summary>
        bool FilterEmptyTrips(object param)
        {
            return ((Trip)param).IsEmpty;
        }

        bool FilterNormalTrips(object param)
        {
            return !((Trip)param).IsEmpty;
        }

        bool FilterCanRemoveTrips(object param)
        {
            // A new TripAction is built for every item the view evaluates, so the check runs once
            // per trip on each refresh.
            TripAction tripAction = new TripAction(_glDocument);
            return !tripAction.IsUsed((Trip)param);
        }

        bool FilterAutomaticTrips(object param)
        {
            return ((Trip)param).IsGenerated;
        }

        bool FilterWithoutVehicleDutyTrips(object param)
        {
            return string.IsNullOrEmpty(((Trip)param).VehicleDuties);
        }

        bool FilterWithoutDriverDutyTrips(object param)
        {
            return string.IsNullOrEmpty(((Trip)param).DriverDuties);
        }

        /// <summary>
        /// Passes only trips with neither driver duties nor vehicle duties, while the two previous
        /// filters check one side each.
        /// </summary>
        bool FilterWithoutDutyTrips(object param)
        {
            return string.IsNullOrEmpty(((Trip)param).DriverDuties) && string.IsNullOrEmpty(((Trip)param).VehicleDuties);
        }

        bool FilterDuplicatedTrips(object param)
        {
            TripAction tripAction = new TripAction(_glDocument);
            return tripAction.ExistsTripDuplicate((Trip)param);
        }

        /// <summary>
        /// Handler for the filter window's SelectItem event; it adds to the current selection,
        /// which btnFilter_Click clears beforehand.
        /// </summary>
        void WinSelectItem(IFieldValues element)
        {
            fvListView.SelectedItems.Add(element);
        }

        /// <summary>
        /// Edits exactly one selected trip; with none or several selected it returns, showing an
        /// error only when showError is true, so a double click on nothing stays silent.
        /// </summary>
        public void EditTrips(bool showError)
        {
            try
            {
                if (this.fvListView.SelectedItem == null || this.fvListView.SelectedItems.Count > 1)
                {
                    if (showError)
                        Messages.ShowError(Window.GetWindow(this), this.Title, Application.Current.Resources["trip_SelectOneTrip"].ToString());
                    return;
                }
                Trip trip = (Trip)this.fvListView.SelectedItem;
                EditTripWindow tripWindow = new EditTripWindow(_glElements, trip) { Title = Application.Current.Resources["trip_editTripWindowTitle"].ToString(), Owner = this, IsNew = false, IsFirstLevelWindow = true };
                // Only an accepted dialog leads to the refresh; the trip is selected, its graphics
                // updated, and the list rebound, in that order.
                if (tripWindow.ShowDialog() == true)
                {
                    SelectElement(trip);
                    _glElements.RefreshTrip(trip, Operations.Update);
                    LoadListViewItemsSource();
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Rebinds the list to the current trip collection while preserving the sort descriptions
        /// and filter of the previous view.
        /// </summary>
        void LoadListViewItemsSource()
        {
            SortDescriptionCollection sortDescriptions = null;
            Predicate<object> filter = null;
            if (this.fvListView.ItemsSource != null)
            {
                // GetDefaultView returns one view per source collection, shared by everything
                // bound to it.
                ICollectionView collectionViewSource = CollectionViewSource.GetDefaultView(this.fvListView.ItemsSource);
                sortDescriptions = collectionViewSource.SortDescriptions;
                filter = collectionViewSource.Filter;
            }

            this.fvListView.ItemsSource = _glDocument.Schedule.Trips;
            
            // Keep the source and filter      
            ICollectionView view = CollectionViewSource.GetDefaultView(this.fvListView.ItemsSource);
            // When the new source yields the same view, both collections are one object, and
            // adding while iterating it would throw; the reference check skips that case.
            if (sortDescriptions != null && !ReferenceEquals(sortDescriptions, view.SortDescriptions))
                foreach (SortDescription sortDescription in sortDescriptions)
                    view.SortDescriptions.Add(sortDescription);
            // Reassigning the filter applies it to the new view, or refreshes it when the view is
            // unchanged.
            if (filter != null)
                view.Filter = filter;
        }

        /// <summary>
        /// Loaded can fire more than once, so columns, handlers and the custom entry are created
        /// only on the first call.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                fvListView.CreateColumns(Trip.EntityType, "viewNameForList");

                LoadListViewItemsSource();

                fvListView.Focus();
                fvListView.SelectedItem = 0;
                fvListView.ScrollIntoView(fvListView.SelectedItem);

                fvListView.OnGridViewColumnHeaderClickedHandlerEventDelegate += FVListViewColumnHeaderClicked;
                ICollectionView view = CollectionViewSource.GetDefaultView(this.fvListView.ItemsSource);
                // The default view is shared per collection, so a filter left on it by another
                // binding is cleared before this window starts unfiltered.
                view.Filter = null;
                view.CollectionChanged += CollectionViewCollectionChanged;

                _cbxItem = new ComboBoxItem();
                _cbxItem.Content = Application.Current.Resources["customFilter"].ToString();
                // The custom entry's position is the item count before it is added, placing it
                // right after the predefined entries.
                _cbxItemCustomFilterPosition = cbxView.Items.Count;

                statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);

                _isCreated = true;

                GLWindowDefinitions.ApplyGLWindowDefinitions("trip", this, this.fvListView);
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs when the view changes; filter.Target tells a foreign predicate (Target not this
        /// window) from one of this window's own filter methods, whose Target is this instance.
        /// </summary>
        private void CollectionViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ListCollectionView listCollectionViewSource = (ListCollectionView)sender;
            Predicate<object> filter = listCollectionViewSource.Filter;

            if (filter != null && filter.Target != this)
            {
                // A foreign filter while the MultiFilter is empty means the filter window cleared
                // everything, so the combo goes back to "all" and the custom entry is dropped.
                if (_filter.Filters.Count == 0)
                {
                    if (this.cbxView.SelectedIndex != 0)
                        this.cbxView.SelectedIndex = 0;
                    this.cbxView.Items.Remove(_cbxItem);
                }
                else
                {
                    // Storing the predicate before selecting the custom index matters, because
                    // that selection triggers CbxViewSelectionChanged, which installs
                    // _customFilter.
                    _customFilter = filter;
                    if (!this.cbxView.Items.Contains(_cbxItem))
                        this.cbxView.Items.Add(_cbxItem);
                    if (this.cbxView.SelectedIndex != _cbxItemCustomFilterPosition)
                        this.cbxView.SelectedIndex = _cbxItemCustomFilterPosition;
                }
                this.statusBarItem.Text = Utils.SetStatus(this.fvListView.Items.Count, this.fvListView.SelectedItems.Count);
            }
            else
            {
                // For this window's own filters or none, the custom entry is removed once the
                // MultiFilter is empty, and a cleared filter resets the combo to index 0.
                if (_filter.Filters.Count == 0)
                    this.cbxView.Items.Remove(_cbxItem);
                if (filter == null && this.cbxView.SelectedIndex != 0)
                    this.cbxView.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Keeps the list row at least as tall as the button grid, summing each row's Height.Value;
        /// rows of 30, 30 and 40 give a minimum of 100.
        /// </summary>
        private void GridButtonsSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double minHeight = 0d;

            foreach (RowDefinition rowDefinition in gridButtons.RowDefinitions)
                minHeight += rowDefinition.Height.Value;

            gridButtons.MinHeight = minHeight;
            rowFvListView.MinHeight = minHeight;
        }

        private void FVListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.statusBarItem.Text = Utils.SetStatus(this.fvListView.Items.Count, this.fvListView.SelectedItems.Count);
        }

        /// <summary>
        /// Selected index maps to a predicate; the cases follow the combo's entry order, and an
        /// index outside 0–9 leaves the current filter unchanged.
        /// </summary>
        private void CbxViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.fvListView.ItemsSource != null)
            {
                ICollectionView collectionViewSource = CollectionViewSource.GetDefaultView(this.fvListView.ItemsSource);
                switch (this.cbxView.SelectedIndex)
                {
                    case 0:
                        collectionViewSource.Filter = null;
                        break;
                    case 1:
                        collectionViewSource.Filter = FilterEmptyTrips;
                        break;
                    case 2:
                        collectionViewSource.Filter = FilterNormalTrips;
                        break;
                    case 3:
                        collectionViewSource.Filter = FilterCanRemoveTrips;
                        break;
                    case 4:
                        collectionViewSource.Filter = FilterAutomaticTrips;
                        break;
                    case 5:
                        collectionViewSource.Filter = FilterWithoutVehicleDutyTrips;
                        break;
                    case 6:
                        collectionViewSource.Filter = FilterWithoutDriverDutyTrips;
                        break;
                    case 7:
                        collectionViewSource.Filter = FilterWithoutDutyTrips;
                        break;
                    case 8:
                        collectionViewSource.Filter = FilterDuplicatedTrips;
                        break;
                    case 9:
                        collectionViewSource.Filter = _customFilter;
                        break;
                }
                this.statusBarItem.Text = Utils.SetStatus(this.fvListView.Items.Count, this.fvListView.SelectedItems.Count);
            }
        }

        /// <summary>
        /// Creates a trip, then selects it, refreshes its graphics and reports which end nodes were
        /// added.
        /// </summary>
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditTripWindow tripWindow = new EditTripWindow(_glElements) { Title = Application.Current.Resources["trip_createTripWindowTitle"].ToString(), Owner = this, IsNew = true, IsFirstLevelWindow = true };
                if (tripWindow.ShowDialog() == true)
                {
                    // The count check guards the index below against an empty list.
                    if (_glDocument.Schedule.GetCount("Trips") > 0)
                    {
                        LoadListViewItemsSource();

                        // The new trip is taken as the last element, which relies on Trips being a
                        // List<Trip> with new trips appended; a failed cast lands in the catch
                        // below.
                        List<Trip> trips = (List<Trip>)_glDocument.Schedule.Trips;
                        Trip trip = trips[trips.Count - 1];

                        SelectElement(trip);
                        // Start, End and Both each show their own message, and any other result
                        // shows nothing.
                        AddedNodes addedNodes = _glElements.RefreshTrip(trip, Operations.Create);
                        if (addedNodes == AddedNodes.Start)
                            ShowSuccessMessage("trips_createTripAddNodeWindowTitle", "trips_createTripAddNodeWindowMessageStartNode");
                        else if (addedNodes == AddedNodes.End)
                            ShowSuccessMessage("trips_createTripAddNodeWindowTitle", "trips_createTripAddNodeWindowMessageEndNode");
                        else if (addedNodes == AddedNodes.Both)
                            ShowSuccessMessage("trips_createTripAddNodeWindowTitle", "trips_createTripAddNodeWindowMessageStartEndNode");
                    }
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Shows the message only while the setting allows it; ticking the "do not show again" box
        /// turns the setting off and saves it, so it stays off in later sessions.
        /// </summary>
        private void ShowSuccessMessage(string title, string message)
        {
            ResourceDictionary rd = Application.Current.Resources;
            if (LanvoLor.GUI.Properties.Settings.Default.IsMessagesSucessCreateTripAddNode)
            {
                Messages.ShowSucess(this, (string)rd[title], (string)rd[message], LanvoLor.GUI.Properties.Settings.Default.IsMessagesSucessCreateTripAddNode, (string)rd["Message_DoNotShowMessageAgain"], out bool isDoNotShow);
                if (isDoNotShow)
                {
                    LanvoLor.GUI.Properties.Settings.Default.IsMessagesSucessCreateTripAddNode = false;
                    LanvoLor.GUI.Properties.Settings.Default.Save();
                }
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            EditTrips(true);
        }

        /// <summary>
        /// Clicks on a column header are ignored so sorting does not open the editor.
        /// </summary>
        private void fvListView_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!this.fvListView.IsHeaderClick)
                EditTrips(false);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteDialog<TripAction, Trip> dialog = new DeleteDialog<TripAction, Trip>();
            // Show returns true only when something was deleted, and only then is the list rebound
            // and all trip graphics refreshed.
            if (dialog.Show(this, this.fvListView, _glDocument, null, this.Title, "Name", "trip_SelectAnyTrip", "trip_CannotDeleteTrip", "trip_CannotDeleteTrips", "trip_QuestionDeleteOthersTrips", "trip_QuestionDeleteTrip", "trip_QuestionDeleteTrips"))
            {
                LoadListViewItemsSource();
                _glElements.RefreshTrips(true);
            }
        }

        /// <summary>
        /// Reports which driver duties, vehicle duties and work blocks use the one selected trip,
        /// or an info message when none do.
        /// </summary>
        void BtnUsedByClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.fvListView.SelectedItem == null || this.fvListView.SelectedItems.Count > 1)
                {
                    Messages.ShowError(Window.GetWindow(this), this.Title, Application.Current.Resources["trip_SelectOneTrip"].ToString());
                    return;
                }

                TripAction tripAction = new TripAction(_glDocument);
                IList driverDuties = tripAction.UsedByDriverDuties((Trip)this.fvListView.SelectedItem);
                IList vehicleDuties = tripAction.UsedByVehicleDuties((Trip)this.fvListView.SelectedItem);
                IList workBlocks = tripAction.UsedByWorkBlocks((Trip)this.fvListView.SelectedItem);

                if (driverDuties.Count == 0 && vehicleDuties.Count == 0 && workBlocks.Count == 0)
                {
                    Messages.ShowInfo(Window.GetWindow(this), this.Title, Application.Current.Resources["trip_NotUsed"].ToString());
                    return;
                }

                // The title inserts the trimmed trip name into the usedByTitle format string.
                TripUsedByWindow usedByWindow = new TripUsedByWindow(_glElements, driverDuties, vehicleDuties, workBlocks) { Title = string.Format(Application.Current.Resources["usedByTitle"].ToString(), ((Trip)this.fvListView.SelectedItem).Name.Trim()), Owner = this };
                usedByWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Selection is cleared first so that only the items the filter window selects
                // through WinSelectItem end up selected.
                if (this.fvListView.SelectedItems.Count > 0)
                    this.fvListView.SelectedItems.Clear();

                FVFilterWindow filterWindow = new FVFilterWindow { Owner = this, EntityType = Trip.EntityType };
                filterWindow.SelectItem += WinSelectItem;
                ICollectionView view = CollectionViewSource.GetDefaultView(this.fvListView.ItemsSource);
                // The filter window changes the view's filter, and this handler mirrors that
                // change into the combo box.
                view.CollectionChanged += CollectionViewCollectionChanged;
                filterWindow.CollectionView = view;
                // The same MultiFilter instance is passed each time, so earlier conditions
                // reappear in the filter window.
                filterWindow.Filter = _filter;
                filterWindow.Style = Style;
                filterWindow.ViewNames = "viewNamesForFilter";
                filterWindow.Icon = Icon;
                filterWindow.Resources.Add("colorSchemeKey", Utils.GetResourceDictionaryByColorScheme());
                filterWindow.ShowDialog();
                this.fvListView.Focus();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = null;
            Close();
        }

        private void FVListViewColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            // Each header click replaces the comparer with one built from the list's current sort
            // column and direction.
            fvListView.CustomSort = new TripsCustomSort(fvListView.SortBy, fvListView.Direction);
        }

        /// <summary>
        /// Unlike single editing, this accepts any non-empty selection and passes all selected
        /// items to the properties window.
        /// </summary>
        private void btnEditTripsProperties_Click(object sender, RoutedEventArgs e)
        {
            if (this.fvListView.SelectedItem == null)
            {
                Messages.ShowError(Window.GetWindow(this), this.Title, Application.Current.Resources["trip_SelectAnyTrip"].ToString());
                return;
            }

            EditTripsPropertiesWindow w = new EditTripsPropertiesWindow(_glElements, this.fvListView.SelectedItems) { Owner = this, IsFirstLevelWindow = true };
            w.ShowDialog();
        }

        /// <summary>
        /// Saves the list's definitions under the same "trip" key used when they were applied on
        /// load.
        /// </summary>
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GLWindowDefinitions.UpdateGLWindowDefinitions("trip", this, fvListView);
        }
    }
}
