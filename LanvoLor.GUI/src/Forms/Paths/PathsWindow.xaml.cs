/*
 * WPF code-behind for a window that lists the document's network paths in fvListView and lets the
 * user create, edit, duplicate, reverse-duplicate, delete, filter and inspect the usage of paths.
 * The list is bound straight to _glDocument.Network.Paths, and after each change
 * LoadListViewItemsSource rebinds it while carrying over the old view's sort order and filter. The
 * cbxView combo chooses a predefined filter by its index. A custom filter built in FVFilterWindow
 * is tracked through the view's CollectionChanged event, which adds or removes an extra combo
 * entry for it. WindowLoaded does one-time setup guarded by _isCreated, and Window_Closing saves
 * the window and column definitions under the same "path" key used at load.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues.Gui;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Network;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.GUI.Help;
using Dradetro.WPF.UI.Controls;
using GridView = System.Windows.Controls.GridView;

namespace LanvoLor.GUI.Forms.Paths
{
    public partial class PathsWindow
    {
        /// <summary>
        /// Gives access to the world and document, and is passed on to the edit and used-by
        /// dialogs.
        /// </summary>
        private readonly GlElements _glElements;

        /// <summary>
        /// Combo entry for the custom filter; it is created in WindowLoaded and sits in cbxView
        /// only while _filter holds conditions.
        /// </summary>
        private ComboBoxItem _cbxItem;
        // position of custom filter item in cbxframes, which is not constant, because of "normal toolbar"
        private int _cbxItemCustomFilterPosition;

        /// <summary>
        /// Filter conditions shared with every FVFilterWindow opened from this window, so they
        /// persist between openings; its Filters.Count decides whether the custom entry is shown.
        /// </summary>
        private readonly MultiFilter _filter;
        /// <summary>
        /// Last predicate seen on the view that is not one of this window's own methods; it is
        /// reapplied when the combo selects index 4.
        /// </summary>
        private Predicate<object> _customFilter;
        /// <summary>
        /// Set at the end of WindowLoaded so that the setup there runs only once, even if Loaded
        /// fires again.
        /// </summary>
        private bool _isCreated;
        private readonly GlDocument _glDocument;

        public PathsWindow(GlElements glElements)
        {
            _glElements = glElements;

            InitializeComponent();

            GLHelp.SetGLHelp(this, GLHelp.PageType.Paths);

            _filter = new MultiFilter();
            _isCreated = false;
            _glDocument = glElements.GlWorld.GlDocument;

            // load style etc. in codebehind because size of subwindows (edit,filter) depend on colorscheme settings
            fvListView.ItemContainerStyle = (Style)Application.Current.Resources["alternatingListViewItemStyle"];
            // With an AlternationCount of 2, each row's AlternationIndex cycles 0, 1, 0, 1, which
            // the item style can use to tell alternate rows apart.
            fvListView.AlternationCount = 2;
        }

        /// <summary>
        /// Used after the create, edit and duplicate dialogs to move the selection to the affected
        /// path.
        /// </summary>
        private void SelectElement(Path path)
        {
            fvListView.SelectElement(path);
        }

        /// <summary>
        /// Predicate for combo index 1; the cast requires every item in the view to be a Path.
        /// </summary>
        private bool FilterEmptyPaths(object param)
        {
            return ((Path)param).IsEmpty;
        }


        /// <summary>
        /// Predicate for combo index 2, the complement of FilterEmptyPaths.
        /// </summary>
        private bool FilterNormalPaths(object param)
        {
            return !((Path)param).IsEmpty;
        }


        /// <summary>
        /// Predicate for combo index 3: it keeps only paths that PathAction reports as unused. A
        /// new PathAction is built for each item each time the view refreshes.
        /// </summary>
        private bool FilterCanRemovePaths(object param)
        {
            var pathAction = new PathAction(_glDocument);
            return !pathAction.IsUsed((Path)param);
        }

        /// <summary>
        /// Handler for FVFilterWindow.SelectItem; it adds to the current selection rather than
        /// replacing it, which is why btnFilter_Click clears the selection first.
        /// </summary>
        private void WinSelectItem(IFieldValues element)
        {
            fvListView.SelectedItems.Add(element);
        }

        /// <summary>
        /// Edits exactly one selected path. showError is false for double-clicks, so an invalid
        /// selection there is ignored silently; the Edit button reports it.
        /// </summary>
        private void EditPaths(bool showError)
        {
            try
            {
                if (fvListView.SelectedItem == null || fvListView.SelectedItems.Count > 1)
                {
                    if (showError)
                    {
                        Messages.ShowError(
                            Window.GetWindow(this),
                            Title,
                            Application.Current.Resources["path_SelectOnePath"].ToString()
                            );
                    }

                    return;
                }

                var path = (Path)fvListView.SelectedItem;

                var pathAction = new PathAction(_glDocument);

                // Defaults to true, so a path that is not in use opens the editor without asking
                // for confirmation.
                var result = true;

                if (pathAction.IsUsed(path))
                {
                    result =
                        Messages.ShowYesNo(
                            this,
                            Application.Current.Resources["path_editPathWindowTitle"].ToString(),
                            string.Format(
                                Application.Current.Resources["path_editPathInUse_WindowMessage"].ToString(),
                                path.Description)
                            );
                }

                if (result)
                {
                    var dlg = new EditPathWindow(_glElements, path)
                    {
                        Title = string.Format(
                            "{0} - {1}",
                            Application.Current.Resources["path_editPathWindowTitle"],
                            ((Path)fvListView.SelectedItem).Description
                            ),
                        Owner = this,
                        IsFirstLevelWindow = true,
                        IsNew = false
                    };

                    // The path is reselected only when the dialog returns true, but the list is
                    // reloaded in either case.
                    if (dlg.ShowDialog() == true)
                    {
                        SelectElement(path);
                    }

                    LoadListViewItemsSource();
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Rebinds the list to the current Paths collection. Sort descriptions and the filter are
        /// read from the old default view before ItemsSource is replaced, so the user's ordering
        /// and filter survive the reload.
        /// </summary>
        private void LoadListViewItemsSource()
        {
            SortDescriptionCollection sortDescriptions = null;
            Predicate<object> filter = null;

            if (fvListView.ItemsSource != null)
            {
                var viewSorted = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
                sortDescriptions = viewSorted.SortDescriptions;
                filter = viewSorted.Filter;
            }

            fvListView.ItemsSource = _glDocument.Network.Paths;
            var view = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);

            // When the source is the same collection instance, GetDefaultView returns the same
            // view, so both references point to one collection; this check stops the loop from
            // adding the view's own descriptions back into it while enumerating.
            if (sortDescriptions != null && !ReferenceEquals(sortDescriptions, view.SortDescriptions))
            {
                foreach (var sd in sortDescriptions)
                {
                    view.SortDescriptions.Add(sd);
                }
            }

            if (filter != null)
            {
                // Assigning the filter makes the view refresh, and that raises CollectionChanged,
                // handled by CollectionViewCollectionChanged.
                view.Filter = filter;
            }
        }

        /// <summary>
        /// Executed once when the window is loaded
        /// </summary>
        /// <param name="sender">Parameter not used</param>
        /// <param name="e">Parameter not used</param>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                // Records the combo's item count before the custom entry is ever added, so that
                // entry lands at this index. For example, with four built-in entries at indexes
                // 0–3 the position is 4, which matches case 4 in CbxViewSelectionChanged.
                _cbxItemCustomFilterPosition = cbxView.Items.Count;
                // Columns must exist before ApplyGLWindowDefinitions runs further down, since
                // those definitions are applied to fvListView.
                fvListView.CreateColumns(Path.EntityType);
                LoadListViewItemsSource();

                fvListView.Focus();
                fvListView.SelectedIndex = 0;
                fvListView.ScrollIntoView(fvListView.SelectedItem);
                ICollectionView view = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
                // clear filter
                view.Filter = null;
                // From here on, any filter change on the view (own or custom) is routed to
                // CollectionViewCollectionChanged to keep the combo in step.
                view.CollectionChanged += CollectionViewCollectionChanged;


                _cbxItem = new ComboBoxItem();
                _cbxItem.Content = Application.Current.Resources["customFilter"].ToString();
                statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);

                _isCreated = true;

                // Restores the stored window and list layout under the "path" key that
                // Window_Closing writes back.
                GLWindowDefinitions.ApplyGLWindowDefinitions("path", this, fvListView);
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Delegate.Target is this window for the built-in predicates, because they are instance
        /// methods here, so the first branch handles filters set from outside, such as by
        /// FVFilterWindow.
        /// </summary>
        private void CollectionViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var customFilter = ((ListCollectionView)sender).Filter;
            if (customFilter != null && customFilter.Target != this)
            {
                // An outside filter with no conditions means the custom filter was emptied: the
                // combo goes back to "all" and the custom entry is removed.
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
                    // Stored before SelectedIndex changes, because changing the index runs
                    // CbxViewSelectionChanged, which applies _customFilter to the view.
                    _customFilter = customFilter;

                    if (!cbxView.Items.Contains(_cbxItem))
                    {
                        cbxView.Items.Add(_cbxItem);
                    }

                    if (cbxView.SelectedIndex != _cbxItemCustomFilterPosition)
                    {
                        cbxView.SelectedIndex = _cbxItemCustomFilterPosition;
                    }
                }

                statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
            }
            else
            {
                // Own filter or no filter: the custom entry is dropped once no conditions remain,
                // and a cleared filter puts the combo back on index 0.
                if (_filter.Filters.Count == 0)
                {
                    cbxView.Items.Remove(_cbxItem);
                }

                if (customFilter == null && cbxView.SelectedIndex != 0)
                {
                    cbxView.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Keeps the button column and the list row at least as tall as the sum of the button rows.
        /// Height.Value is a pixel size only for fixed rows; for star or auto rows it is a factor.
        /// </summary>
        private void GridButtonsSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double gridButtonsMinHeight = 0;

            foreach (var rowDef in gridButtons.RowDefinitions)
            {
                gridButtonsMinHeight += rowDef.Height.Value;
            }

            gridButtons.MinHeight = gridButtonsMinHeight;
            rowFvListView.MinHeight = gridButtonsMinHeight;
        }

        private void FVListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
        }

        /// <summary>
        /// Maps combo indexes 0–4 to the predicates; any other index leaves the filter unchanged.
        /// ItemsSource is null until WindowLoaded binds it, so early selection events do nothing.
        /// </summary>
        private void CbxViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (fvListView.ItemsSource != null)
            {
                ICollectionView viewSorted = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);

                switch (cbxView.SelectedIndex)
                {
                    case 0:
                        // all pathss
                        viewSorted.Filter = null;
                        break;
                    case 1:
                        // empty pathss
                        viewSorted.Filter = FilterEmptyPaths;
                        break;
                    case 2:
                        // normal pathss
                        viewSorted.Filter = FilterNormalPaths;
                        break;
                    case 3:
                        // pathss to remove
                        viewSorted.Filter = FilterCanRemovePaths;
                        break;
                    case 4:
                        // custom
                        viewSorted.Filter = _customFilter;
                        break;
                }

                statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
            }
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the editor in creation mode, with no path passed in.
                var dlg = new EditPathWindow(_glElements)
                {
                    Title = Application.Current.Resources["path_createPathWindowTitle"].ToString(),
                    Owner = this,
                    IsFirstLevelWindow = true,
                    IsNew = true
                };

                var res = dlg.ShowDialog();
                // The list is also reloaded when the dialog is not confirmed, provided at least
                // one path exists. The count check keeps paths.Count - 1 from going negative.
                if (res == true || _glDocument.Network.GetCount("Paths") > 0)
                {
                    LoadListViewItemsSource();
                    // The cast requires Network.Paths to be a List<Path>; otherwise it throws, and
                    // the catch reports the error.
                    var paths = (List<Path>)_glDocument.Network.Paths;
                    SelectElement(paths[paths.Count - 1]);
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            EditPaths(true);
        }

        private void fvListView_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click on a column header sorts the list instead of opening the editor.
            if (!(fvListView.IsHeaderClick))
            {
                EditPaths(false);
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // DeleteDialog does the selection checks, the usage checks and the confirmations
            // itself, taking its message texts from the resource keys passed in. The list is
            // reloaded only when it returns true.
            var del = new DeleteDialog<PathAction, Path>();

            if (del.Show(
                this,
                fvListView,
                _glDocument,
                null,
                Title,
                "Description",
                "path_SelectAnyPath",
                "path_CannotDeletePath",
                "path_CannotDeletePaths",
                "path_QuestionDeleteOthersPaths",
                "path_QuestionDeletePath",
                "path_QuestionDeletePaths"
                ))
            {
                LoadListViewItemsSource();
            }
        }

        private void BtnUsedByClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The used-by view needs exactly one selected path.
                if (fvListView.SelectedItem == null || fvListView.SelectedItems.Count > 1)
                {
                    Messages.ShowError(Window.GetWindow(this), Title, Application.Current.Resources["path_SelectOnePath"].ToString());

                    return;
                }

                var pathAction = new PathAction(_glDocument);
                var usedLines = pathAction.UsedByLines((Path)fvListView.SelectedItem);
                var usedTrips = pathAction.UsedByTrips((Path)fvListView.SelectedItem);
                // If no line or trip uses the path, only an information message is shown and no
                // window opens.
                if (usedLines.Count == 0 && usedTrips.Count == 0)
                {
                    Messages.ShowInfo(Window.GetWindow(this), Title, Application.Current.Resources["path_NotUsed"].ToString());
                    return;
                }

                var dlg = new PathUsedByWindow(_glElements, usedLines, usedTrips)
                {
                    Title = string.Format(
                            Application.Current.Resources["usedByTitle"].ToString(),
                            ((Path)fvListView.SelectedItem).Description.Trim()
                            ),
                    Owner = this
                };
                dlg.ShowDialog();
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
                // Clears the selection so that items chosen in the filter window via WinSelectItem
                // are not mixed with the previous selection.
                if (fvListView.SelectedItems.Count > 0)
                {
                    fvListView.SelectedItems.Clear();
                }

                var dlg = new FVFilterWindow
                {
                    Owner = this,

                    EntityType = Path.EntityType
                };

                dlg.SelectItem += WinSelectItem;

                ICollectionView view = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
                // The filter window sets the view's filter, and this handler is what updates the
                // combo and the status bar when that happens.
                view.CollectionChanged += CollectionViewCollectionChanged;

                dlg.CollectionView = view;
                // Passes the shared _filter, so conditions from an earlier opening are still
                // present.
                dlg.Filter = _filter;

                dlg.Style = Style;
                dlg.Icon = Icon;
                // The filter window gets this window's style, icon and colour-scheme dictionary,
                // on which the size of sub-windows depends.
                dlg.Resources.Add("colorSchemeKey", Utils.GetResourceDictionaryByColorScheme());

                dlg.ShowDialog();

                fvListView.Focus();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Creates a reversed copy of every selected path after one confirmation, with the message
        /// text chosen by whether one or many paths are selected.
        /// </summary>
        private void btnDuplicateAndReverse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedItems = fvListView.SelectedItems;
                if (fvListView.SelectedItem == null || selectedItems.Count == 0)
                {
                    Messages.ShowError(Window.GetWindow(this), Title, Application.Current.Resources["path_SelectOnePath"].ToString());

                    return;
                }

                var message = selectedItems.Count == 1 ? "path_DuplicateAndReverseMessage1" : "path_DuplicateAndReverseMessageMany";

                if (Messages.ShowYesNo(
                        this,
                        Application.Current.Resources["path_DuplicateAndReverseTitle"].ToString(),
                        Application.Current.Resources[message].ToString())
                    )
                {
                    var pathAction = new PathAction(_glDocument);

                    foreach (Path path in selectedItems)
                    {
                        pathAction.CopyReverse(path);
                    }
                    // Changes are confirmed once, after all copies are made, before the list is
                    // reloaded.
                    _glDocument.World.ConfirmChanges();
                    LoadListViewItemsSource();
                    var paths = (List<Path>)_glDocument.Network.Paths;
                    // Selects the last entry of Paths after the reload.
                    SelectElement(paths[paths.Count - 1]);
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void btnDuplicate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedItems = fvListView.SelectedItems;
                if (fvListView.SelectedItem == null || selectedItems.Count == 0)
                {
                    Messages.ShowError(Window.GetWindow(this), Title, Application.Current.Resources["path_SelectOnePath"].ToString());

                    return;
                }

                var message = selectedItems.Count == 1 ? "path_DuplicateMessage1" : "path_DuplicateMessageMany";

                if (Messages.ShowYesNo(
                        this,
                        Application.Current.Resources["path_DuplicateTitle"].ToString(),
                        Application.Current.Resources[message].ToString())
                    )
                {
                    var pathAction = new PathAction(_glDocument);

                    foreach (Path path in selectedItems)
                    {
                        var newItem = _glDocument.Network.CreatePath();

                        pathAction.Copy(path, newItem);
                    }
                    _glDocument.World.ConfirmChanges();
                    LoadListViewItemsSource();
                    var paths = (List<Path>)_glDocument.Network.Paths;
                    SelectElement(paths[paths.Count - 1]);
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // A null DialogResult tells the caller that the window was closed without a true or
            // false result.
            DialogResult = null;
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Saves the layout under the same "path" key that WindowLoaded reads, so it is
            // restored the next time the window opens.
            GLWindowDefinitions.UpdateGLWindowDefinitions("path", this, fvListView);
        }
    }
}
