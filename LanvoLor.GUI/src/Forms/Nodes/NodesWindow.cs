/*
 * Shows the document's network nodes in a list where the user can create, edit, delete, inspect
 * the usage of and filter them. Edits made through the edit dialog are not pushed to the trip and
 * duty views straight away. Instead, the edited nodes and affected work blocks are collected in
 * three lists and refreshed together when the window closes, while creating or deleting a node
 * refreshes the trip schedule immediately. The list's default collection view holds one filter at
 * a time, picked by the view combobox. A change handler on that view keeps the combobox in step
 * when the filter dialog sets a filter instead.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Gui;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Network;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using Dradetro.GraphicElements.Controls;
using Dradetro.WPF.UI.Controls;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using MessageBox = System.Windows.MessageBox;

namespace LanvoLor.GUI.Forms.Nodes
{
    public partial class NodesWindow
    {
        #region Attributes

        /// <summary>
        /// Extra combobox entry for a filter built in the filter dialog. It is added to or removed
        /// from the combobox depending on whether the dialog left any filter conditions.
        /// </summary>
        private ComboBoxItem _cbxItem;
        /// <summary>
        /// Index the custom entry takes when appended, captured as the item count at load time.
        /// With two built-in entries it is 2, which matches the case 2 branch in
        /// CbxViewSelectionChanged.
        /// </summary>
        private int _cbxItemCustomFilterPosition;

        /// <summary>
        /// Last predicate set on the view by the filter dialog, kept so that choosing the custom
        /// entry again can reapply it.
        /// </summary>
        private Predicate<object> _customFilter;

        /// <summary>
        /// Filter conditions shared with every filter dialog opened from this window, so they
        /// persist between openings. Its condition count decides whether the custom combobox entry
        /// is kept.
        /// </summary>
        private readonly MultiFilter _filter;
        /// <summary>
        /// Nodes edited here whose trip display must be refreshed on close. The Contains checks
        /// before each Add keep every node in it at most once.
        /// </summary>
        private readonly List<Domain.Network.Node> _updatedTripsNodes = new List<Domain.Network.Node>();
        /// <summary>
        /// Edited nodes that are relief points or depots, whose duty display is refreshed on close.
        /// </summary>
        private readonly List<Domain.Network.Node> _updatedDutiesNodes = new List<Domain.Network.Node>();
        /// <summary>
        /// Work blocks reported by the edit dialog as needing a refresh, collected across all edits
        /// and refreshed once each on close.
        /// </summary>
        private readonly List<Domain.Schedule.WorkBlock> _updatedWorkBlocks = new List<Domain.Schedule.WorkBlock>();

        /// <summary>
        /// Guards the one-time setup in WindowLoaded so it does not run again if Loaded is raised a
        /// second time.
        /// </summary>
        private bool _isCreated;

        private readonly GlDocument _glDocument;
        private readonly GlElements _glElements;
        private readonly MainWindow _mainWindow;

        #endregion

        #region Constructor

        public NodesWindow(GlElements glElements, MainWindow mainWindow)
        {
            InitializeComponent();
            Help.GLHelp.SetGLHelp(this, Help.GLHelp.PageType.Nodes);

            _filter = new MultiFilter();

            _isCreated = false;

            _glElements = glElements;
            _mainWindow = mainWindow;
            _glDocument = glElements.GlWorld.GlDocument;

            // The alternating row style relies on AlternationCount being 2, so that rows switch
            // between two alternation indexes.
            fvListView.ItemContainerStyle = (Style) Application.Current.Resources["alternatingListViewItemStyle"];
            fvListView.AlternationCount = 2;
        }

        #endregion

        #region Methods

        private void SelectElement(Node node)
        {
            fvListView.SelectElement(node);
        }

        private bool FilterNodesToRemove(object param)
        {
            // A new NodeAction is built for each item the view tests, so the result reflects the
            // document's current state.
            var action = new NodeAction(_glDocument);
            // Keeps only nodes that nothing uses, which are the candidates shown under the
            // removable-nodes view.
            return !action.IsUsed((Node) param);
        }

        private void RefreshTripSchedule()
        {
            // Spinning wait cursor
            Mouse.OverrideCursor = Cursor = Cursors.Wait;

            // Both the window cursor and the global override are set before the refresh and
            // cleared after it, so the wait cursor shows over every window during a long redraw.
            _glElements.RefreshTripsControl(true);

            // Default cursor
            Cursor = null;
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Handler for the filter dialog's SelectItem event. It adds to the current selection
        /// without clearing it, which is why btnFilter_Click clears the selection before opening
        /// the dialog.
        /// </summary>
        private void WinSelectItem(IFieldValues element)
        {
            fvListView.SelectedItems.Add(element);
        }

        /// <summary>
        /// Opens the edit dialog for exactly one selected node. The showError flag lets a
        /// double-click with no selection or several selected nodes pass silently, while the Edit
        /// button reports it.
        /// </summary>
        private void EditNode(bool showError)
        {
            try
            {
                if (fvListView.SelectedItem == null || fvListView.SelectedItems.Count > 1)
                {
                    if (showError)
                    {
                        Messages.ShowError(GetWindow(this), Title,
                                           (string) Application.Current.Resources["node_SelectOneNode"]);
                    }
                }
                else
                {
                    var selectedNode = (Node) fvListView.SelectedItem;

                    var window = new EditNodeWindow(_glElements, selectedNode)
                                     {
                                         Title =
                                             string.Format("{0} - {1}", Application.Current.Resources["node_editNodeWindowTitle"],
                                                           ((Node) fvListView.SelectedItem).Name),
                                         Owner = this,
                                         IsNew = false,
                                         IsFirstLevelWindow = true
                                     };

                    // Changes are only recorded when the dialog returns true. A cancelled or
                    // closed dialog yields null, which GetValueOrDefault turns into false.
                    if (window.ShowDialog().GetValueOrDefault())
                    {
                        SelectElement(selectedNode);
                        // The node is not refreshed here. It is queued so that Window_Closing
                        // refreshes each edited node once, however many times it was edited.
                        if (!_updatedTripsNodes.Contains(selectedNode))
                        {
                            _updatedTripsNodes.Add(selectedNode);
                        }

                        // Only relief points and depots affect duties, so only these are queued
                        // for the duty refresh.
                        if (selectedNode.IsReliefPoint || selectedNode.IsDepot)
                        {
                            if (!_updatedDutiesNodes.Contains(selectedNode))
                            {
                                _updatedDutiesNodes.Add(selectedNode);
                            }
                        }

                        // Looping 'WorkBlocksToUpdate' to avoid the opening schedule along the pass
                        foreach (var wb in window.WorkBlocksToUpdate)
                        {
                            if (!_updatedWorkBlocks.Contains(wb))
                            {
                                _updatedWorkBlocks.Add(wb);
                            }
                        }
                    }
                    // Runs whether or not the dialog was confirmed. It reassigns the same node
                    // collection so the list shows any changed values.
                    LoadListViewItemSource();
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Binds the list to the live node collection of the network, not to a copy. Filters
        /// therefore apply to the default view of that collection.
        /// </summary>
        public void LoadListViewItemSource()
        {
            fvListView.ItemsSource = _glDocument.Network.Nodes;
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                // Columns come from the model's entity type for nodes, so they must exist before
                // the items source is set.
                fvListView.CreateColumns((EntityType) _glDocument.World.Model.GetElementType("Node"));
                LoadListViewItemSource();

                // Define focus for the listview
                fvListView.Focus();

                // Select and give focus
                fvListView.SelectedIndex = 0;
                fvListView.ScrollIntoView(fvListView.SelectedItem);

                // The default view of the collection is the one the combobox and the filter dialog
                // also use. A filter set through any of them replaces the others.
                var collectionView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
                collectionView.Filter = null;

                // The handler is what notices a filter applied from the filter dialog and updates
                // the combobox.
                collectionView.CollectionChanged += CollectionViewCollectionChanged;

                _cbxItem = new ComboBoxItem();
                _cbxItem.Content = Application.Current.Resources["customFilter"];
                // Recorded before the custom entry is ever added, so the count equals the index
                // the entry gets when appended.
                _cbxItemCustomFilterPosition = cbxView.Items.Count;

                statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);

                _isCreated = true;
                GLWindowDefinitions.ApplyGLWindowDefinitions("node", this, fvListView);
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs whenever the view's contents change, for example after a filter is set. It uses the
        /// delegate's target to tell where the filter came from. FilterNodesToRemove belongs to
        /// this window, so its target is this window and it goes to the cleared branch. A predicate
        /// from the filter dialog has a different target and is treated as a custom filter.
        /// </summary>
        private void CollectionViewCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var collectionView = (ListCollectionView) sender;
            var predicate = collectionView.Filter;

            // Filter by hand
            if (predicate != null && predicate.Target != this)
            {
                // If the dialog left no conditions, the combobox falls back to showing all nodes
                // and the custom entry is dropped.
                if (_filter.Filters.Count == 0)
                {
                    if (cbxView.SelectedIndex != 0)
                    {
                        cbxView.SelectedIndex = 0;
                    }

                    // Remove custom filter from combobox list
                    cbxView.Items.Remove(_cbxItem);
                }
                else
                {
                    // The predicate is stored so the custom entry can reapply it later after
                    // switching to another view.
                    _customFilter = predicate;

                    if (!cbxView.Items.Contains(_cbxItem))
                    {
                        cbxView.Items.Add(_cbxItem);
                    }

                    // Selecting the custom entry raises CbxViewSelectionChanged, which sets the
                    // same stored predicate on the view again.
                    if (cbxView.SelectedIndex != _cbxItemCustomFilterPosition)
                    {
                        cbxView.SelectedIndex = _cbxItemCustomFilterPosition;
                    }
                }
                statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
            }
                // Cleared Filter
            else
            {
                // Reached when no filter is set or the filter belongs to this window. The custom
                // entry is dropped only if the dialog holds no conditions.
                if (_filter.Filters.Count == 0)
                {
                    // Remove custom filter from combobox list
                    cbxView.Items.Remove(_cbxItem);
                }

                // The combobox returns to all nodes only when the filter was really cleared. A
                // removable-nodes filter, whose target is this window, keeps its entry selected.
                if (predicate == null && cbxView.SelectedIndex != 0)
                {
                    cbxView.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Makes the list row at least as tall as the stacked buttons, so the buttons are not
        /// clipped. For example, rows of 30, 30 and 40 give a minimum of 100.
        /// </summary>
        private void GridButtonsSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double totalHeight = 0;
            foreach (var rd in gridButtons.RowDefinitions)
            {
                totalHeight += rd.Height.Value;
            }
            gridButtons.MinHeight = totalHeight;
            rowFvListView.MinHeight = totalHeight;
        }

        private void FVListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
        }

        /// <summary>
        /// Maps the combobox index to a view filter. Any index outside 0 to 2 leaves the current
        /// filter in place.
        /// </summary>
        private void CbxViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combobox can fire before WindowLoaded has bound the list, when there is no view
            // to filter yet.
            if (fvListView.ItemsSource != null)
            {
                var collectionView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);

                // Show All Items
                switch (cbxView.SelectedIndex)
                {
                    // All nodes
                    case 0:
                        {
                            collectionView.Filter = null;
                            break;
                        }
                        // 'Can Remove Nodes' - FVFilter for nodes not used
                    case 1:
                        {
                            collectionView.Filter = FilterNodesToRemove;
                            break;
                        }
                        // 'Filter' - custom filter
                    case 2:
                        {
                            collectionView.Filter = _customFilter;
                            break;
                        }
                }
                statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
            }
        }

        #region Buttons

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var window = new EditNodeWindow(_glElements)
                                 {
                                     Title = (string) Application.Current.Resources["node_createNodeWindowTitle"],
                                     Owner = this,
                                     IsNew = true,
                                     IsFirstLevelWindow = true
                                 };

                // The node count check guarantees that the index Count - 1 used below is not
                // negative.
                if (window.ShowDialog().GetValueOrDefault() && _glDocument.Network.GetCount("Nodes") > 0)
                {
                    // GridNodes
                    LoadListViewItemSource();

                    // Select created node
                    var nodes = _glDocument.Network.Nodes;
                    // Assumes the created node is the last one in the collection. With 5 nodes it
                    // takes the element at index 4.
                    var node = nodes.ElementAt(nodes.Count - 1);
                    SelectElement(node);

                    // Set new node height
                    _glElements.ScheduleContainer.AddNodeHeight(node.Id);

                    // Spinning wait cursor
                    Mouse.OverrideCursor = Cursor = Cursors.Wait;

                    RefreshTripSchedule();

                    // Default cursor
                    Cursor = null;
                    Mouse.OverrideCursor = null;
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            EditNode(true);
        }

        private void fvListView_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!fvListView.IsHeaderClick)
            {
                EditNode(false);
            }
        }

        /// <summary>
        /// Sorts the selection into two groups. Relief points, depots and termini go to toDelete
        /// and are never passed to the delete dialog. They are only counted in the message shown
        /// afterwards. All other nodes go to stayAsIs and are handed to the delete dialog.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            var action = new NodeAction(_glDocument);
            var toDelete = new List<Node>();
            var stayAsIs = new List<Node>();
            foreach (Node node in fvListView.SelectedItems)
            {
                if (node.IsReliefPoint || node.IsDepot || action.IsTerminus(node))
                {
                    toDelete.Add(node);
                }
                else
                {
                    stayAsIs.Add(node);
                }
            }

            // The dialog also opens when neither group has anything, so with an empty selection it
            // receives an empty list.
            if (stayAsIs.Count > 0 || toDelete.Count == 0)
            {
                var dialog = new DeleteDialog<NodeAction, Node>();
                if (dialog.Show(this, stayAsIs, _glDocument, null, Title, "Name", "node_SelectAnyNode",
                                "node_CannotDeleteNode", "node_CannotDeleteNodes", "node_QuestionDeleteOthersNodes",
                                "node_QuestionDeleteNode", "node_QuestionDeleteNodes"))
                {
                    // Spinning wait cursor
                    Mouse.OverrideCursor = Cursor = Cursors.Wait;

                    // Reload and refresh happen only when the dialog reports that it deleted
                    // something.
                    LoadListViewItemSource();
                    RefreshTripSchedule();

                    // Default cursor
                    Cursor = null;
                    Mouse.OverrideCursor = null;
                }
            }
            if (toDelete.Count > 0)
            {
                // The message gets the count of the other nodes first and the count of relief
                // points, depots and termini second.
                var message = string.Format(Application.Current.Resources["node_DidNotDeleteAll_WindowMessage"].ToString(),
                                            stayAsIs.Count,
                                            toDelete.Count);
                Messages.ShowInfo(this, Application.Current.Resources["node_DidNotDeleteAll_WindowTitle"].ToString(),
                                  message);
            }
        }

        private void BtnUsedByClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (fvListView.SelectedItem == null || fvListView.SelectedItems.Count > 1)
                {
                    Messages.ShowError(GetWindow(this), Title, (string) Application.Current.Resources["node_SelectOneNode"]);
                }
                else
                {
                    var action = new NodeAction(_glDocument);

                    // All four usage lists are computed up front so the same results decide
                    // between the info message and the usage window, and are then handed to that
                    // window.
                    var usedByPaths = action.UsedByPaths((Node) fvListView.SelectedItem);
                    var usedByWorkBlocks = action.UsedByWorkBlocks((Node) fvListView.SelectedItem);

                    var usedByPassingTime = action.UsedByPassingTime((Node) fvListView.SelectedItem);
                    var usedByWalkingTimes = action.UsedByCrewWalkingTimes((Node) fvListView.SelectedItem);

                    // Passing times and walking times count as usage too. A node is reported as
                    // not used only when nothing references it.
                    if (usedByPaths.Count == 0 && usedByWorkBlocks.Count == 0 &&
                        usedByPassingTime.Count == 0 && usedByWalkingTimes.Count == 0)
                    {
                        Messages.ShowInfo(GetWindow(this), Title, (string) Application.Current.Resources["node_NotUsed"]);
                    }
                    else
                    {
                        // The window title uses the trimmed node name.
                        var window = new NodeUsedByWindow(_glElements, usedByPaths, usedByPassingTime, usedByWorkBlocks, usedByWalkingTimes)
                                         {
                                             Title =
                                                 string.Format((string) Application.Current.Resources["usedByTitle"],
                                                               ((Node) fvListView.SelectedItem).Name.Trim()),
                                             Owner = this
                                         };

                        window.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// The dialog works directly on the list's default view and the shared filter set. The
        /// collection-change handler then updates the combobox to match whatever filter the dialog
        /// leaves.
        /// </summary>
        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The selection is cleared first because the dialog's SelectItem event adds to it
                // through WinSelectItem.
                if (fvListView.SelectedItems.Count > 0)
                {
                    fvListView.SelectedItems.Clear();
                }

                var window = new FVFilterWindow {Owner = this, EntityType = (EntityType) _glDocument.World.Model.GetElementType("Node")};
                window.SelectItem += WinSelectItem;
                var collectionView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
                collectionView.CollectionChanged += CollectionViewCollectionChanged;
                window.CollectionView = collectionView;
                window.Filter = _filter;
                window.Style = Style;
                window.Icon = Icon;
                window.Resources.Add("colorSchemeKey", Utils.GetResourceDictionaryByColorScheme());
                window.ShowDialog();
                fvListView.Focus();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult requires the window to have been opened with ShowDialog.
            // Closing then runs Window_Closing, which applies the queued refreshes.
            DialogResult = false;
            Close();
        }

        #endregion

        /// <summary>
        /// Saves the window layout, then applies every refresh deferred during edits, trips first,
        /// then work blocks, then duties. It runs whenever the window closes, including through the
        /// close button.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GLWindowDefinitions.UpdateGLWindowDefinitions("node", this, fvListView);

            // Spinning wait cursor
            Mouse.OverrideCursor = Cursor = Cursors.Wait;

            if (_updatedTripsNodes.Count > 0)
            {
                _glElements.RefreshNodesInTripsControl(_updatedTripsNodes);
            }

            if (_updatedWorkBlocks.Count > 0)
            {
                foreach (var wb in _updatedWorkBlocks)
                {
                    _glElements.RefreshWorkBlock(wb);
                }
            }

            if (_updatedDutiesNodes.Count > 0)
            {
                // The main window is passed along with the nodes for the duty refresh.
                _glElements.RefreshDutiesNodes(_updatedDutiesNodes, _mainWindow);
            }

            // Default cursor
            Cursor = null;
            Mouse.OverrideCursor = null;
        }

        #endregion
    }
}
