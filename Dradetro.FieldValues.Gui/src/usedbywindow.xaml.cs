/*
 * Lists the items that use an element, either as text in a list box or in a column-based list
 * view. The caller sets the properties before the window loads. A non-empty DisplayMemberPath
 * picks the list box; otherwise columns are built from EntityType and, when given, ViewNames.
 * After the first render the unused control is removed. OnWindowLoaded and OnWindowClosing hand
 * the list view to subscribers so its layout can be loaded and saved, and double-clicking a
 * list-box item raises DoubleClick with that item.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Gui
{
    public partial class UsedByWindow : Window
    {
        private IList _elements;
        private string _displayMemberPath;

        public delegate void DoubleClickEventHandler(object sender, SelectedElementEventArgs e);  
        public event DoubleClickEventHandler DoubleClick;

        public delegate void OnWindowDelegate(object sender, FVListView fvListView);
        public event OnWindowDelegate OnWindowLoaded;
        public event OnWindowDelegate OnWindowClosing;

        public UsedByWindow()
        {
            InitializeComponent();

            // Starting with empty strings makes the list view the default mode and keeps the
            // Equals checks in Window_Loaded and Window_ContentRendered from meeting null. Setting
            // DisplayMemberPath or ViewNames to null later makes those calls throw.
            _displayMemberPath = string.Empty;

            ViewNames = string.Empty;
        }

        public string ElementTypeLabel
        {
            get { return lblElementType.Content.ToString(); }
            set { lblElementType.Content = value; }
        }

        public EntityType EntityType
        {
            get;
            set;
        }

        public string ViewNames
        {
            get;
            set;
        }
        public IList Elements
        {
            get { return _elements; }
            set { _elements = value; }
        }

        public string DisplayMemberPath
        {
            get { return _displayMemberPath; }
            set { _displayMemberPath = value; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Assure that the lbxUsedBy or listView show the right items.
            if (!DisplayMemberPath.Equals(string.Empty))
            {
                lbxUsedBy.DisplayMemberPath = _displayMemberPath;
                lbxUsedBy.ItemsSource = _elements;
            }
            else
            {
                if (ViewNames.Equals(string.Empty))
                {
                    listViewUsedBy.CreateColumns(EntityType);
                }
                else
                {
                    listViewUsedBy.CreateColumns(EntityType, ViewNames);
                }
                listViewUsedBy.ItemsSource = _elements;
            }
            // This reads the list box's source even in list-view mode. When that source is null,
            // GetDefaultView returns null and no grouping or sorting is added.
            ICollectionView collectionView = CollectionViewSource.GetDefaultView(lbxUsedBy.ItemsSource);
            if (collectionView != null)
            {
                collectionView.Filter = null;
                collectionView.GroupDescriptions.Add(new PropertyGroupDescription("Used"));
                collectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            }

            //Load window definition
            if (OnWindowLoaded != null)
            {
                // Raised after CreateColumns, so subscribers see the finished columns.
                OnWindowLoaded(this, listViewUsedBy);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //Update window definition
            if (OnWindowClosing != null)
            {
                OnWindowClosing(this, listViewUsedBy);
            }
        }

        /// <summary>
        /// ContentRendered comes after Loaded, so both controls exist while loading and the unused
        /// one is dropped only afterwards.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            //When the content rendered, it's necessary to remove the unused list
            if (!DisplayMemberPath.Equals(string.Empty))
            {
                gridMain.Children.Remove(listViewUsedBy);
            }
            else
            {
                gridMain.Children.Remove(lbxUsedBy);
            }

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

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
                // Only clicks on the listed element types raise DoubleClick.
                OnDoubleClick(sender);
            }
        }

        /// <summary>
        /// The window is the sender and the list box's selected item is the payload. With no
        /// handler or no selection nothing is raised, and a selected item that is not an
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

    /// <summary>
    /// Carries the double-clicked item to DoubleClick handlers, and the setter lets a handler
    /// replace it.
    /// </summary>
    public class SelectedElementEventArgs : EventArgs
    {
        private IFieldValues _element;

        public SelectedElementEventArgs(IFieldValues element)
        {
            _element = element;
        }

        public IFieldValues Element
        {
            get { return _element; }
            set { _element = value; }
        }
    }
}
