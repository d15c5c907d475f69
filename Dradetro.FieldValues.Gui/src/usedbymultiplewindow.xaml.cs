/*
 * Shows the items that use an element, either in one list box or in one tab per category. The
 * caller passes four parallel lists: tab names, display member paths, item lists and double-click
 * handlers. Entry i of each list belongs to the same tab, so every list needs at least as many
 * entries as there are tab names. On load the window builds the tabs or fills the single list,
 * adds grouping and sorting, and wires up double-click. A double-click raises DoubleClick with the
 * selected item and uses only the handler that belongs to the clicked list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Linq;

namespace Dradetro.FieldValues.Gui
{
    public partial class UsedByMultipleWindow : Window
    {
        private List <string> _tabsNames;
        private List<string> _displayMemberPaths;
        private List <IList> _objectsToAdd;
        /// <summary>
        /// The handlers are kept here rather than subscribed at once, so each is attached to
        /// DoubleClick only while its own list is double-clicked.
        /// </summary>
        private List<DoubleClickEventHandler> _eventHandlers;

        public delegate void DoubleClickEventHandler(object sender, SelectedElementEventArgs e);
        public event DoubleClickEventHandler DoubleClick;

        public UsedByMultipleWindow(List<string> tabsNames, List<string> displayMemberPaths, List<IList> objectsToAdd, List<DoubleClickEventHandler> eventHandlers)
        {
            this.InitializeComponent();

            _tabsNames = tabsNames;
            _displayMemberPaths = displayMemberPaths;
            _objectsToAdd = objectsToAdd;
            _eventHandlers = eventHandlers;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
            // Exactly one name uses the plain list box with its label. Any other count, zero
            // included, switches to the tab control.
            if (_tabsNames.Count != 1)
            {
                lbxUsedBy.Visibility = Visibility.Hidden;
                lblElementType.Visibility = Visibility.Hidden;
                tabControlUsedBy.Visibility = Visibility.Visible;
                for (int i = 0; i < _tabsNames.Count; i++)
                {
                    TabItem tab = new TabItem();
                    tab.Header = _tabsNames[i];
                    ListBox tabListBox = new ListBox();
                    tab.Content = tabListBox;
                    tabListBox.ItemsSource = _objectsToAdd[i];
                    // With an empty display path, the list box shows each item's ToString.
                    if (!(_displayMemberPaths[i]).Equals(string.Empty))
                    {
                        tabListBox.DisplayMemberPath = _displayMemberPaths[i];
                        tabListBox.ItemsSource = _objectsToAdd[i];
                    }
                    // The default view is shared by every control bound to the same collection, so
                    // the filter reset, grouping by "Used" and sorting by "Name" apply there as
                    // well.
                    ICollectionView collectionView = CollectionViewSource.GetDefaultView(tabListBox.ItemsSource);
                    if (collectionView != null)
                    {
                        collectionView.Filter = null;
                        collectionView.GroupDescriptions.Add(new PropertyGroupDescription("Used"));
                        collectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    }

                    // The handler is attached to MouseDoubleClick despite its name.
                    tabListBox.MouseDoubleClick += tabListBox_PreviewMouseDoubleClick;
     
                    tabControlUsedBy.Items.Add(tab);
                }
                if (tabControlUsedBy.Items.Count > 0)
                {
                    // In this branch the count is either 0 or at least 2, so index 1 always exists
                    // and the second tab starts selected.
                    tabControlUsedBy.SelectedIndex = 1; ;
                    ((TabItem)tabControlUsedBy.Items[0]).Focus();
                }
                tabControlUsedBy.Focus();
            }
            else
            {
                lbxUsedBy.Visibility = Visibility.Visible;
                lblElementType.Visibility = Visibility.Visible;
                tabControlUsedBy.Visibility = Visibility.Hidden;
                // Single mode reads only the first entry of each list.
                lbxUsedBy.DisplayMemberPath = _displayMemberPaths.First();
                lbxUsedBy.ItemsSource = _objectsToAdd.First();
                lblElementType.Content = _tabsNames.First();
                ICollectionView collectionView = CollectionViewSource.GetDefaultView(lbxUsedBy.ItemsSource);
                if (collectionView != null)
                {
                    collectionView.Filter = null;
                    collectionView.GroupDescriptions.Add(new PropertyGroupDescription("Used"));
                    collectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                }

                lbxUsedBy.MouseDoubleClick += lbxUsedBy_PreviewMouseDoubleClick;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Only clicks whose original source is one of the listed element types raise the event,
        /// compared by the full type name that ToString returns.
        /// </summary>
        private void lbxUsedBy_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //Double has to be in the content of lbxUsedBy, not in the scrollViewer
            //Doesn't work without doing this
            if (e.OriginalSource.ToString() == "System.Windows.Shapes.Rectangle" ||
                e.OriginalSource.ToString() == "System.Windows.Controls.ScrollViewer" ||
                e.OriginalSource.ToString() == "System.Windows.Controls.Border" ||
                e.OriginalSource.ToString() == "System.Windows.Controls.TextBlock" ||
                e.OriginalSource.ToString() == "System.Windows.Controls.Grid")
            {
                // The first handler is attached just for this call and removed afterwards, so
                // DoubleClick holds no handler between clicks.
                DoubleClick += _eventHandlers.First();
                OnDoubleClick(sender);
                DoubleClick -= _eventHandlers.First();
            }
        }

        private void tabListBox_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //Double has to be in the content of lbxUsedBy, not in the scrollViewer
            //Doesn't work without doing this
            if (e.OriginalSource.ToString() == "System.Windows.Shapes.Rectangle" ||
                e.OriginalSource.ToString() == "System.Windows.Controls.ScrollViewer" ||
                e.OriginalSource.ToString() == "System.Windows.Controls.Border" ||
                e.OriginalSource.ToString() == "System.Windows.Controls.TextBlock" ||
                e.OriginalSource.ToString() == "System.Windows.Controls.Grid")
            {
                // The handler is chosen by the tab control's SelectedIndex, so tab i uses
                // _eventHandlers[i], and it is attached and removed around the call.
                DoubleClick += _eventHandlers[tabControlUsedBy.SelectedIndex];
                OnDoubleClick(sender);
                DoubleClick -= _eventHandlers[tabControlUsedBy.SelectedIndex];
            }
        }

        /// <summary>
        /// Raises DoubleClick with the window as sender and the list box's selected item. Nothing
        /// happens when there is no handler or no selection. A selected item that is not an
        /// IFieldValues makes the cast throw.
        /// </summary>
        private void OnDoubleClick(object sender)
        {
            //When it doesn't have handler anymore, it will not work
            if (DoubleClick != null && (IFieldValues)((ListBox)sender).SelectedItem != null)
            {
                DoubleClick(this, new SelectedElementEventArgs((IFieldValues)((ListBox)sender).SelectedItem));
            }
        }
    }
}
