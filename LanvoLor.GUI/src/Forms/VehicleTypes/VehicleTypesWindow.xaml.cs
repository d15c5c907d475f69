/*
 * Shows the document network's vehicle types in a sortable, filterable list and opens dialogs to
 * create, edit, delete and filter them, and to list the trips that use one. The list is fed from
 * _glDocument.Network.VehicleTypes by LoadListViewItemsSource, which runs again after each dialog
 * that may change the data and keeps the previous view's sorting and filter. The cbxView combo box
 * picks the view's filter by index: all items, unused types, or a custom filter taken over from
 * the filter window. CollectionViewCollectionChanged keeps that combo box and the status bar in
 * step when another window changes the filter. WindowLoaded sets up once, guarded by _isCreated,
 * and Window_Closing saves the layout under the same "vehicleType" key that WindowLoaded applied.
 */
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Gui;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Network;
using LanvoLor.Domain.Network;
using LanvoLor.GUI.Forms.Trips;
using LanvoLor.Domain.Schedule;
using Dradetro.WPF.UI.Controls;
using LanvoLor.BusinessLogic.Generic;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using LanvoLor.GUI.Help;
using LanvoLor.Domain;
using System.Collections.Generic;

namespace LanvoLor.GUI.Forms.VehicleTypes
{
    /// <summary>
    /// Interaction logic for VehicleTypesWindow.xaml
    /// </summary>
    public partial class VehicleTypesWindow
    {
        #region Fields

        /// <summary>
        /// Shared context handed on to the edit windows; its GlWorld also supplies _glDocument.
        /// </summary>
        private readonly GlElements _glElements;
        /// <summary>
        /// Combo box entry for the custom filter. It is created once in WindowLoaded but sits in
        /// cbxView only while the filter window has active conditions.
        /// </summary>
        private ComboBoxItem _cbxItem;
        /// <summary>
        /// Recorded in WindowLoaded as cbxView.Items.Count, which is the index the custom entry
        /// gets when it is appended. With two fixed entries this is 2, the index
        /// CbxViewSelectionChanged maps to _customFilter.
        /// </summary>
        private int _cbxItemCustomFilterPosition;
        /// <summary>
        /// Last filter predicate seen on the view that this window did not set itself; it is
        /// restored when the custom entry is chosen again.
        /// </summary>
        private Predicate<object> _customFilter;
        /// <summary>
        /// Filter conditions passed to every FVFilterWindow, so they persist between openings. An
        /// empty Filters list tells CollectionViewCollectionChanged that no custom filter is
        /// active.
        /// </summary>
        private readonly MultiFilter _filter;
        /// <summary>
        /// Stops WindowLoaded from repeating its setup, because WPF can raise Loaded again after
        /// the first time.
        /// </summary>
        private bool _isCreated;
        private readonly GlDocument _glDocument;

        #endregion

        #region Constructor

        /// <summary>
        /// glElements must not be null, since GlWorld.GlDocument is read from it.
        /// InitializeComponent has to run before fvListView is touched, and the alternating style
        /// with AlternationCount 2 gives striped rows.
        /// </summary>
        public VehicleTypesWindow(GlElements glElements)
        {
            this._glElements = glElements;
            InitializeComponent();
            GLHelp.SetGLHelp(this, GLHelp.PageType.VehicleTypes);
            this._filter = new MultiFilter();
            this._isCreated = false;
            this._glDocument = glElements.GlWorld.GlDocument;
            this.fvListView.ItemContainerStyle = (Style) Application.Current.Resources["alternatingListViewItemStyle"];
            this.fvListView.AlternationCount = 2;
            this.Closing += Window_Closing;
        }
        #endregion

        #region Private methods

        private void SelectElement(VehicleType vehicleType)
        {
            this.fvListView.SelectElement(vehicleType);
        }

        /// <summary>
        /// Predicate for the "remove" view. It keeps only vehicle types that
        /// VehicleTypeAction.IsUsed reports as unused. A new VehicleTypeAction is built for each
        /// item tested, and an item that is not a VehicleType makes the cast throw.
        /// </summary>
        private bool FilterVehicleTypesToRemove(object param)
        {
            VehicleTypeAction vehicleTypeLogic = new VehicleTypeAction(this._glDocument);
            return !vehicleTypeLogic.IsUsed((VehicleType)param);
        }

        /// <summary>
        /// Handler for the filter window's SelectItem. It adds to the selection without clearing
        /// it, which is why btnFilter_Click clears the selection before opening that window.
        /// </summary>
        private void WinSelectItem(Dradetro.FieldValues.IFieldValues element)
        {
            this.fvListView.SelectedItems.Add(element);
        }

        /// <summary>
        /// Reassigns the list's source and carries sorting and filtering over from the previous
        /// default view. Default views are kept per source collection, so if the network returns
        /// the same collection object, the new view is the old one and nothing needs copying.
        /// </summary>
        private void LoadListViewItemsSource()
        {
            SortDescriptionCollection sdc = null;
            Predicate<object> customFilter = null;

            if (this.fvListView.ItemsSource != null)
            {
                ICollectionView oldIcv = CollectionViewSource.GetDefaultView(this.fvListView.ItemsSource);
                sdc = oldIcv.SortDescriptions;
                customFilter = oldIcv.Filter;
            }

            this.fvListView.ItemsSource = this._glDocument.Network.VehicleTypes;
            ICollectionView icv = CollectionViewSource.GetDefaultView(this.fvListView.ItemsSource);
            // The ReferenceEquals check prevents adding each sort description to the same
            // collection being enumerated, which would throw. For a new collection object, every
            // old sort description is copied in order.
            if (sdc != null && !ReferenceEquals(sdc, icv.SortDescriptions))
            {
                foreach (SortDescription sortDescription in sdc)
                {
                    icv.SortDescriptions.Add(sortDescription);
                }
            }

            // A null old filter leaves the new view's filter as it is instead of clearing it.
            if (customFilter != null)
            {
                icv.Filter = customFilter;
            }
        }

        /// <summary>
        /// showError is true from the Edit button and false from double-click, so a double-click
        /// with zero or several selected items does nothing silently. Any exception goes to
        /// GistErrors.GenericError.
        /// </summary>
        private void EditVehicleType(bool showError)
        {
            try
            {
                if (this.fvListView.SelectedItem == null || this.fvListView.SelectedItems.Count > 1)
                {
                    if (showError)
                        Messages.ShowError(GetWindow(this), Title, Application.Current.Resources["vehicleType_SelectOneVehicleType"].ToString());
                    return;
                }

                var vehicleType = (VehicleType)this.fvListView.SelectedItem;
                var window = new EditVehicleTypeWindow(this._glElements, vehicleType)
                {
                    Title =
                        string.Format("{0} - {1}",
                        Application.Current.Resources["vehicleType_editVehicleTypeWindowTitle"],
                        ((VehicleType)this.fvListView.SelectedItem).Name),
                    Owner = this,
                    IsNew = false,
                    IsFirstLevelWindow = true
                };
                var dialogResult = window.ShowDialog();
                // Only a confirmed dialog selects the edited item again.
                if (dialogResult == true)
                {
                    SelectElement(vehicleType);
                }
                // Reloads even after a cancel, so the view always reflects the current collection.
                LoadListViewItemsSource();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        #endregion

        #region Events

        #region Window

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (!this._isCreated)
            {
                // Columns are built before the items are loaded, and the layout definitions are
                // applied last, once the columns exist.
                this.fvListView.CreateColumns(VehicleType.EntityType);
                LoadListViewItemsSource();
                this.fvListView.Focus();
                this.fvListView.SelectedItem = 0;
                this.fvListView.ScrollIntoView(this.fvListView.SelectedItem);

                ICollectionView icv = CollectionViewSource.GetDefaultView(this.fvListView.ItemsSource);
                // Starts unfiltered and subscribes to view changes, so filters set later by the
                // filter window reach CollectionViewCollectionChanged.
                icv.Filter = null;
                icv.CollectionChanged += CollectionViewCollectionChanged;

                // Only created here; it is added to cbxView later, when a custom filter appears.
                this._cbxItem = new ComboBoxItem();
                this._cbxItem.Content = Application.Current.Resources["customFilter"].ToString();
                this._cbxItemCustomFilterPosition = this.cbxView.Items.Count;

                this.statusBarItem.Text = Utils.SetStatus(this.fvListView.Items.Count, this.fvListView.SelectedItems.Count);

                this._isCreated = true;

                GLWindowDefinitions.ApplyGLWindowDefinitions("vehicleType", this, this.fvListView);
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Tells filters set by this window apart from others by the delegate's Target.
        /// FilterVehicleTypesToRemove is an instance method here, so its Target is this. A foreign
        /// filter combined with an empty _filter means the filter window's conditions were all
        /// cleared, so the combo box returns to "all" and the custom entry is removed. Otherwise
        /// the filter is stored and the custom entry is shown and selected.
        /// </summary>
        private void CollectionViewCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Predicate<object> filter = ((ListCollectionView)sender).Filter;
            if (filter != null && filter.Target != this)
            {
                if (this._filter.Filters.Count == 0)
                {
                    // The inequality checks avoid setting SelectedIndex when it already matches,
                    // because each change raises CbxViewSelectionChanged, which reassigns the
                    // view's Filter.
                    if (this.cbxView.SelectedIndex != 0)
                    {
                        this.cbxView.SelectedIndex = 0;
                    }
                    this.cbxView.Items.Remove(this._cbxItem);
                }
                else
                {
                    this._customFilter = filter;
                    if (!this.cbxView.Items.Contains(this._cbxItem))
                    {
                        this.cbxView.Items.Add(this._cbxItem);
                    }
                    if (this.cbxView.SelectedIndex != this._cbxItemCustomFilterPosition)
                    {
                        this.cbxView.SelectedIndex = this._cbxItemCustomFilterPosition;
                    }
                }
                this.statusBarItem.Text = Utils.SetStatus(this.fvListView.Items.Count, this.fvListView.SelectedItems.Count);
            }
            else
            { 
                // This window's own filter, or none. The custom entry is dropped once no
                // conditions remain, and a missing filter makes the combo box show "all".
                if (this._filter.Filters.Count == 0)
                {
                    this.cbxView.Items.Remove(this._cbxItem);
                }
                if (filter == null && this.cbxView.SelectedIndex != 0)
                {
                    this.cbxView.SelectedIndex = 0;
                }
            }
        }

        #endregion

        #region Window panels

        /// <summary>
        /// Sums each row's Height.Value, which is a pixel size only for rows with an absolute
        /// height. Giving the list row the same minimum keeps it at least as tall as the button
        /// column.
        /// </summary>
        private void GridButtonsSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var totalHeight = 0d;
            foreach (var rowDefinition in this.gridButtons.RowDefinitions)
            {
                totalHeight += rowDefinition.Height.Value;
            }
            this.gridButtons.MinHeight = totalHeight;
            this.rowFvListView.MinHeight = totalHeight;
        }

        private void FVListViewSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.statusBarItem.Text = Utils.SetStatus(this.fvListView.Items.Count, this.fvListView.SelectedItems.Count);
        }

        /// <summary>
        /// Index mapping: 0 shows all items, 1 shows only types not in use, and 2 restores the last
        /// custom filter. Any other index keeps the current filter but still refreshes the status
        /// bar.
        /// </summary>
        private void CbxViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.fvListView.ItemsSource != null)
            {
                ICollectionView icv = CollectionViewSource.GetDefaultView(this.fvListView.ItemsSource);
                switch (this.cbxView.SelectedIndex)
                {
                    case 0:
                        icv.Filter = null;
                        break;
                    case 1: //Remove vehicle types
                        icv.Filter = FilterVehicleTypesToRemove;
                        break;
                    case 2:
                        icv.Filter = this._customFilter;
                        break;
                }
                this.statusBarItem.Text = Utils.SetStatus(this.fvListView.Items.Count, this.fvListView.SelectedItems.Count);
            }
        }
        #endregion

        #region Button

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var window = new EditVehicleTypeWindow(this._glElements)
                {
                    Title = Application.Current.Resources["vehicleType_createVehicleTypeWindowTitle"].ToString(),
                    Owner = this,
                    IsNew = true,
                    IsFirstLevelWindow = true
                };
                var dialogResult = window.ShowDialog();
                // Reloads and selects the last vehicle type whenever any exist, even if the dialog
                // was cancelled. For example, with three types, element 2 is selected. The cast
                // through object works only if the collection really is a List<VehicleType>;
                // otherwise the exception goes to GenericError.
                if (dialogResult == true || this._glDocument.Network.GetCount("VehicleTypes") > 0)
                {
                    LoadListViewItemsSource();
                    List<VehicleType> vts = (List<VehicleType>)(object)this._glDocument.Network.VehicleTypes;
                    SelectElement(vts[vts.Count - 1]);
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            EditVehicleType(true);
        }

        private void fvListView_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!this.fvListView.IsHeaderClick)//Fiks for å unngå uønska opning av redigeringsvindauger ved trykking på listHeader
            {
                // Passes false so that a double-click on an empty or multiple selection shows no
                // error.
                EditVehicleType(false);
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // DeleteDialog receives the resource keys for its prompts and errors, and "Name" as
            // the member that labels each item. The list is reloaded only when Show returns true.
            var dialog = new DeleteDialog<VehicleTypeAction, VehicleType>();
            if (dialog.Show(this, this.fvListView, this._glDocument, null, Title, "Name", "vehicleType_SelectAnyVehicleType", "vehicleType_CannotDeleteVehicleType", "vehicleType_CannotDeleteVehicleTypes", "vehicleType_QuestionDeleteOthersVehicleTypes", "vehicleType_QuestionDeleteVehicleType", "vehicleType_QuestionDeleteVehicleTypes"))
            {
                LoadListViewItemsSource();
            }
        }

        /// <summary>
        /// Needs exactly one selected type. If VehicleTypeAction.UsedBy finds nothing, an info
        /// message is shown instead of the list window.
        /// </summary>
        private void BtnUsedBy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.fvListView.SelectedItem == null || this.fvListView.SelectedItems.Count > 1)
                {
                    Messages.ShowError(System.Windows.Window.GetWindow(this), Title, Application.Current.Resources["vehicleType_SelectOneVehicleType"].ToString());
                    return;
                }

                VehicleTypeAction vehicleTypeLogic = new VehicleTypeAction(this._glDocument);
                var result = vehicleTypeLogic.UsedBy((VehicleType)this.fvListView.SelectedItem);
                if (result.Count == 0)
                {
                    Messages.ShowInfo(System.Windows.Window.GetWindow(this), Title, Application.Current.Resources["vehicleType_NotUsed"].ToString());
                    return;
                }

                // The elements are labelled as trips and listed by Name. A double-click on one
                // opens it through UsedByWindowDoubleClick.
                var wind = new UsedByWindow
                               {
                                   Title = string.Format(Application.Current.Resources["usedByTitle"].ToString(), ((VehicleType)this.fvListView.SelectedItem).Name.Trim()),
                                   ElementTypeLabel = string.Format("{0}:", Application.Current.Resources["elementTypeName_Trips"]),
                                   DisplayMemberPath = "Name",
                                   Owner = this,
                                   Elements = result,
                                   Style = Style,
                                   Icon = Icon
                               };

                wind.DoubleClick += UsedByWindowDoubleClick;
                wind.ShowDialog();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }

        }

        /// <summary>
        /// Casts the chosen element to Trip and opens it read-only. The owner is the sending
        /// used-by window, so the trip view stays above that window and not this one.
        /// </summary>
        private void UsedByWindowDoubleClick(object sender, SelectedElementEventArgs e)
        {
            try
            {
                var trip = (Trip)e.Element;

                var tripWindow = new EditTripWindow(this._glElements, trip)
                {
                    Title = Application.Current.Resources["trip_viewTripWindowTitle"] + ": " + trip.Name,
                    IsReadOnly = true,
                    Owner = (Window) sender
                };

                tripWindow.ShowDialog();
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
                // Clearing first means that items matched through WinSelectItem make up the whole
                // selection.
                if (this.fvListView.SelectedItems.Count > 0)
                {
                    this.fvListView.SelectedItems.Clear();
                }

                var wind = new FVFilterWindow
                {
                    Owner = this,
                    EntityType = VehicleType.EntityType
                };
                wind.SelectItem += WinSelectItem;
                ICollectionView icv = CollectionViewSource.GetDefaultView(this.fvListView.ItemsSource);
                icv.CollectionChanged += CollectionViewCollectionChanged;
                wind.CollectionView = icv;
                // The shared _filter and the live view are handed over, so the filter window works
                // directly on this list, and its conditions drive CollectionViewCollectionChanged.
                wind.Filter = this._filter;
                wind.Style = Style;
                wind.Icon = Icon;
                wind.Resources.Add("colorSchemeKey", Utils.GetResourceDictionaryByColorScheme());
                wind.ShowDialog();
                this.fvListView.Focus();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = null;//Bruke i denne formen for å ikkje få vist eigenskapane i hovudvindauget
            this.Close();
        }
        #endregion

        #region Window Closing
        /// <summary>
        /// Runs on every way of closing, including btnClose_Click, and saves the list layout under
        /// the key WindowLoaded used to apply it.
        /// </summary>
        private void Window_Closing(object sender, global::System.ComponentModel.CancelEventArgs e)
        {
            GLWindowDefinitions.UpdateGLWindowDefinitions("vehicleType", this, this.fvListView);
        }
        #endregion

        #endregion
    }
}
