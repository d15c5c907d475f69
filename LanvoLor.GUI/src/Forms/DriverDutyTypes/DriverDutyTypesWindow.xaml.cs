/*
 * Shows the schedule's driver duty types in a list view and lets the user create, edit, delete and
 * filter them, and see which driver duties use one. The list is bound to the schedule's
 * DriverDutyTypes collection, and LoadListViewItemSource rebinds it after child dialogs change it.
 * A view combo box switches the default collection view's filter between none, unused types only,
 * and a custom predicate built in the filter window. CollectionViewCollectionChanged keeps that
 * combo, and its extra custom-filter entry, in step with the shared MultiFilter. Accepting an edit
 * marks the matching driver duties as not validated and sets IsToRefreshDriverDuties for the
 * caller to read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Forms.DriverDuties;
using LanvoLor.GUI.Forms.DynamicParameters;
using LanvoLor.GUI.Help;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Gui;
using Dradetro.WPF.UI.Controls;
using Utils = LanvoLor.GUI.Forms.Utils;

namespace LanvoLor.GUI.Forms.DriverDutyTypes
{
    /// <summary>
    /// Interaction logic for DriverDutyTypesWindow.xaml
    /// </summary>
    public partial class DriverDutyTypesWindow
    {
        /// <summary>
        /// Set to true once any edit dialog is accepted; nothing here resets it, so it stays true
        /// for the rest of this window's life.
        /// </summary>
        public bool IsToRefreshDriverDuties { get; set; }

        // ================================================================ //
        // ------------------------ Variables ----------------------------- //
        // ================================================================ //
        
        // --------------------------------------------------------- //
        // Common

        private ComboBoxItem _cbxItem;

        /// <summary>
        /// Index the custom-filter entry takes when it is appended, captured in WindowLoaded as
        /// cbxView's item count at that time.
        /// </summary>
        private int _cbxItemCustomFilterPosition;

        /// <summary>
        /// Predicate last placed on the collection view by the filter window;
        /// CbxViewSelectionChanged reapplies it when the combo reaches index 2.
        /// </summary>
        private Predicate<object> _customFilter;

        /// <summary>
        /// Passed to every FVFilterWindow opened from btnFilter_Click, so filters persist between
        /// openings; an empty Filters list means no custom filter is active.
        /// </summary>
        private readonly MultiFilter _filter;

        /// <summary>
        /// Makes WindowLoaded's setup run once, even if Loaded fires again, so columns, handlers
        /// and the Closing subscription are not added twice.
        /// </summary>
        private bool _isCreated;

        // --------------------------------------------------------- //
        // GIS

        private readonly GlDocument _glDocument;

        /// <summary>
        /// Handed to every child dialog; _glDocument is read from it once, at construction.
        /// </summary>
        private readonly GlElements _glElements;
        
        // ================================================================ //
        // ------------------------- Constructors ------------------------ //
        // ================================================================ //

        public DriverDutyTypesWindow(GlElements glElements)
        {
            // Must run first, because fvListView and the other named controls exist only after the
            // XAML is loaded.
            InitializeComponent();
            GLHelp.SetGLHelp(this, GLHelp.PageType.DriverDutyTypes);
            _filter = new MultiFilter();

            _isCreated = false;

            _glElements = glElements;
            _glDocument = glElements.GlWorld.GlDocument;

            fvListView.ItemContainerStyle = (Style) Application.Current.Resources["alternatingListViewItemStyle"];
            // Two alternation indexes let the alternating style tell odd rows from even ones.
            fvListView.AlternationCount = 2;
        }

        // ================================================================ //
        // ------------------------ Aux Functions ------------------------- //
        // ================================================================ //

        private void SelectElement(DriverDutyType driverDutyType)
        {
            fvListView.SelectElement(driverDutyType);
        }

        /// <summary>
        /// Used as the "unused only" view filter (combo index 1); keeps an item only when
        /// DriverDutyTypeAction reports it is not used, building a new action object for each item
        /// evaluated.
        /// </summary>
        private bool FilterDriverDutyTypesToRemove(object param)
        {
            var driverDutyTypeAction = new DriverDutyTypeAction(_glDocument);
            return !driverDutyTypeAction.IsUsed((DriverDutyType)param);
        }

        private void WinSelectItem(IFieldValues element)
        {
            // Handler for the filter window's SelectItem event; it adds to the current selection,
            // which is why btnFilter_Click clears the selection first.
            fvListView.SelectedItems.Add(element);
        }

        /// <summary>
        /// Opens the edit dialog for exactly one selected type; with showError false (the
        /// double-click path), an empty or multiple selection is ignored silently. On acceptance
        /// the type is reselected, every driver duty whose type has the same Id is marked not
        /// validated, and IsToRefreshDriverDuties is raised. The list is rebound whether the dialog
        /// was accepted or cancelled, and exceptions go to GistErrors instead of propagating.
        /// </summary>
        private void EditDriverDutyType(bool showError)
        {
            try
            {
                if (fvListView.SelectedItem == null || fvListView.SelectedItems.Count > 1)
                {
                    if (showError)
                    {
                        Messages.ShowError(this, Title, Application.Current.Resources["driverDutyType_SelectOneDriverDutyType"].ToString());
                    }
                }
                else
                {
                    var driverDutyType = (DriverDutyType)fvListView.SelectedItem;
                    var editDriverDutyTypeWindow = new EditDriverDutyTypeWindow(_glElements, driverDutyType)
                                                       {
                                                           Title = Application.Current.Resources["driverDutyType_editDriverDutyTypeWindowTitle"] + " - " +
                                                                   ((DriverDutyType)fvListView.SelectedItem).Name,
                                                           Owner = this,
                                                           IsNew = false,
                                                           IsFirstLevelWindow = true
                                                       };

                    if (editDriverDutyTypeWindow.ShowDialog() == true)
                    {
                        SelectElement(driverDutyType);

                        // Matching is by Id, not by reference, so any duty holding an instance
                        // with the same Id is invalidated as well.
                        foreach (DriverDuty driverDuty in _glDocument.Schedule.DriverDuties)
                        {
                            if (driverDuty.DriverDutyType.Id == driverDutyType.Id)
                            {
                                driverDuty.IsValidated = false;
                            }
                        }

                        IsToRefreshDriverDuties = true;
                    }

                    LoadListViewItemSource();
                }
            }
            catch (Exception err)
            {
                GistErrors.GenericError(this, err);
            }
        }

        public void LoadListViewItemSource()
        {
            // Binds to the schedule's collection itself, so its default collection view, and any
            // filter on it, is the one this window and the filter window both change.
            fvListView.ItemsSource = _glDocument.Schedule.DriverDutyTypes;
        }

        // ================================================================ //
        // ------------------- Events Window Management ------------------- //
        // ================================================================ //

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                fvListView.CreateColumns(DriverDutyType.EntityType);
                LoadListViewItemSource();
                
                fvListView.Focus();
                
                fvListView.SelectedItem = 0;
                fvListView.ScrollIntoView(fvListView.SelectedItem);
                
                // Starts unfiltered and watches the default view, so filters applied from the
                // filter window can update the combo.
                var collectionView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
                collectionView.Filter = null;
                collectionView.CollectionChanged += CollectionViewCollectionChanged;
                // The custom-filter entry is only created here; CollectionViewCollectionChanged
                // adds it to cbxView when a custom filter becomes active.
                _cbxItem = new ComboBoxItem
                               {
                                   Content =
                                       Application.Current.Resources["customFilter"].ToString()
                               };
                _cbxItemCustomFilterPosition = cbxView.Items.Count;

                statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);

                _isCreated = true;
                // Subscribed inside the one-time block, so the window definitions are saved once
                // per close.
                Closing += Window_Closing;
                GLWindowDefinitions.ApplyGLWindowDefinitions("driverDutyType", this, fvListView);
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Keeps the view combo consistent with the view's filter. Changing SelectedIndex here
        /// raises CbxViewSelectionChanged, which reassigns the filter; for the custom entry, that
        /// reassigns the same predicate stored just before.
        /// </summary>
        private void CollectionViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var cv = (CollectionView)sender;
            // A filter whose delegate target is this window (FilterDriverDutyTypesToRemove) is not
            // treated as custom; a null filter also goes to the else branch.
            if (cv.Filter != null && !Equals(cv.Filter.Target, this))
            {
                // If the filter window left no filters, the view returns to "all" (index 0) and
                // the custom entry is dropped.
                if (_filter.Filters.Count == 0)
                {
                    if (cbxView.SelectedIndex != 0)
                        cbxView.SelectedIndex = 0;
                    cbxView.Items.Remove(_cbxItem);
                }
                else
                {
                    _customFilter = cv.Filter;
                    if (!cbxView.Items.Contains(_cbxItem))
                        cbxView.Items.Add(_cbxItem);
                    if (cbxView.SelectedIndex != _cbxItemCustomFilterPosition)
                        cbxView.SelectedIndex = _cbxItemCustomFilterPosition;
                }
                statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
            }
            else
            {
                // For this window's own filter, or none: drop the custom entry if no filters
                // remain, and on a null filter show index 0.
                if (_filter.Filters.Count == 0)
                    cbxView.Items.Remove(_cbxItem);
                if (cv.Filter == null)
                    if (cbxView.SelectedIndex != 0)
                        cbxView.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Sums the numeric Height.Value of the button grid's rows and uses it as the minimum
        /// height of both the grid and the list row. Value ignores the unit, so pixel rows of 30,
        /// 30 and 40 give 100.
        /// </summary>
        private void GridButtonsSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double minHeight = 0;
            foreach (RowDefinition rowDefinition in gridButtons.RowDefinitions)
            {
                minHeight += rowDefinition.Height.Value;
            }
            gridButtons.MinHeight = minHeight;
            rowFvListView.MinHeight = minHeight;
        }

        private void FVListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
        }

        private void CbxViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (fvListView.ItemsSource != null)
            {
                var collectionView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);

                // Index 0 shows all types, 1 shows unused types only, and 2 shows the stored
                // custom predicate; any other index leaves the filter unchanged.
                switch (cbxView.SelectedIndex)
                {
                    case 0:
                        collectionView.Filter = null;
                        break;
                    case 1:
                        collectionView.Filter = FilterDriverDutyTypesToRemove;
                        break;
                    case 2:
                        collectionView.Filter = _customFilter;
                        break;
                }
                statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
            }
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var createDriverDutyTypeWindow = new EditDriverDutyTypeWindow(_glElements)
                                                     {
                                                         Title = Application.Current.Resources["driverDutyType_createDriverDutyTypeWindowTitle"].ToString(),
                                                         Owner = this,
                                                         IsNew = true,
                                                         IsFirstLevelWindow = true
                                                     };

                if (createDriverDutyTypeWindow.ShowDialog() == true)
                {
                    // After the dialog is accepted, rebinding and selection happen only when the
                    // schedule reports at least one type, so GetLastDriverDutyType is never asked
                    // about an empty collection.
                    if ((_glDocument.Schedule.GetCount("DriverDutyTypes")) > 0)
                    {
                        LoadListViewItemSource();

                        DriverDutyType driverDutyType = _glDocument.Schedule.GetLastDriverDutyType();

                        SelectElement(driverDutyType);
                    }
                }
            }
            catch (Exception err)
            {
                GistErrors.GenericError(this, err);
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            EditDriverDutyType(true);
        }

        private void fvListView_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks on a column header don't open the editor; a bad selection is ignored
            // without a message.
            if (!fvListView.IsHeaderClick)
            {
                EditDriverDutyType(false);
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // DeleteDialog does the selection checks, confirmations and messages using the given
            // resource keys; the list is rebound only when it reports a deletion.
            var deleteDialog = new DeleteDialog<DriverDutyTypeAction, DriverDutyType>();

            if (deleteDialog.Show(this, fvListView, _glDocument, null, Title,
                "Name",
                "driverDutyType_SelectAnyDriverDutyType",
                "driverDutyType_CannotDeleteDriverDutyType",
                "driverDutyType_CannotDeleteDriverDutyTypes",
                "driverDutyType_QuestionDeleteOthersDriverDutyTypes",
                "driverDutyType_QuestionDeleteDriverDutyType",
                "driverDutyType_QuestionDeleteDriverDutyTypes"))
            {
                LoadListViewItemSource();
            }
        }

        private void BtnUsedByClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // "Used by" needs exactly one selected type.
                if (fvListView.SelectedItem == null || fvListView.SelectedItems.Count > 1)
                {
                    Messages.ShowError(GetWindow(this), Title, Application.Current.Resources["driverDutyType_SelectOneDriverDutyType"].ToString());
                }
                else
                {
                    var driverDutyTypeAction = new DriverDutyTypeAction(_glDocument);
                    IList driverDuties = driverDutyTypeAction.UsedBy((DriverDutyType)fvListView.SelectedItem);
                    // An unused type gets an information message; otherwise its duties are listed
                    // by Name, and double-clicking one opens it read-only.
                    if (driverDuties.Count == 0)
                        Messages.ShowInfo(GetWindow(this), Title,
                            Application.Current.Resources["driverDutyType_NotUsed"].ToString());
                    else
                    {
                        var usedByWindow = new UsedByWindow
                                               {
                                                   Title =
                                                       string.Format(Application.Current.Resources["usedByTitle"].ToString(),
                                                                     ((DriverDutyType) fvListView.SelectedItem).Name.Trim()),
                                                   ElementTypeLabel =
                                                       string.Format("{0}:",
                                                           Application.Current.Resources["elementTypeName_DriverDuty"]),
                                                   DisplayMemberPath = "Name",
                                                   Owner = this,
                                                   Elements = driverDuties,
                                                   Style = Style,
                                                   Icon = Icon
                                               };
                        usedByWindow.DoubleClick += UsedByWindowDoubleClick;
                        usedByWindow.ShowDialog();
                    }
                }
            }
            catch (Exception err)
            {
                GistErrors.GenericError(this, err);
            }
        }

        /// <summary>
        /// The sender is the UsedByWindow, and it becomes the owner so the read-only viewer opens
        /// over that window.
        /// </summary>
        private void UsedByWindowDoubleClick(object sender, SelectedElementEventArgs e)
        {
            try
            {
                var driverDuty = (DriverDuty) e.Element;
                var viewSchedWindow = new EditDriverDutyWindow(_glElements, driverDuty, false, false)
                                          {
                                              Title = Application.Current.Resources["driverDuty_viewDriverDutyWindowTitle"] + ": " +
                                                      driverDuty.Name,
                                              IsReadOnly = true,
                                              ShowTrips = true,
                                              Owner = (Window) sender
                                          };
                viewSchedWindow.ShowDialog();
            }
            catch (Exception err)
            {
                GistErrors.GenericError(this, err);
            }
        }

        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing first means the filter window's SelectItem calls leave only the items
                // it chooses selected.
                if (fvListView.SelectedItems.Count > 0)
                    fvListView.SelectedItems.Clear();
                var filterWindow = new FVFilterWindow
                {
                    Owner = this,
                    EntityType = (EntityType)_glDocument.World.Model.GetElementType("DriverDutyType")
                };
                filterWindow.SelectItem += WinSelectItem;

                var collectionView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
                // Lets filters applied in the filter window update the view combo through
                // CollectionViewCollectionChanged.
                collectionView.CollectionChanged += CollectionViewCollectionChanged;
                filterWindow.CollectionView = collectionView;
                filterWindow.Filter = _filter;
                filterWindow.Style = Style;
                filterWindow.Icon = Icon;

                filterWindow.Resources.Add("colorSchemeKey", Utils.GetResourceDictionaryByColorScheme());

                filterWindow.ShowDialog();

                fvListView.Focus();
            }
            catch (Exception err)
            {
                GistErrors.GenericError(this, err);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // A null DialogResult is set before closing, so the window closes without reporting
            // acceptance or cancellation.
            DialogResult = null;
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Saves this window's definitions under the same key used by ApplyGLWindowDefinitions
            // on first load.
            GLWindowDefinitions.UpdateGLWindowDefinitions("driverDutyType", this, fvListView);
        }
    }
}
