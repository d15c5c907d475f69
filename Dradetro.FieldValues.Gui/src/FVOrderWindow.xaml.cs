/*
 * Lets the user reorder an ObservableCollection of FVOrder items in a DataGrid. The Up and Down
 * buttons call Move on the caller's own collection, so reordering is visible to the caller
 * whichever DialogResult the window closes with. Grid setup happens once, on the first Loaded, and
 * the OnWindowLoaded and OnWindowClosing events hand the grid to subscribers so they can adjust or
 * read its columns.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Microsoft.Windows.Controls;

namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// Lógica de interacción para FVOrderWindow.xaml
    /// </summary>
    public partial class FVOrderWindow : Window
    {
        private ObservableCollection<FVOrder> _elementsToOrder;
        /// <summary>
        /// Guards the one-time grid setup against Loaded firing again.
        /// </summary>
        private bool _isCreated = false;
        private string _bindingNameColumnLabel;

        public FVOrderWindow(ObservableCollection<FVOrder> elementsToOrder)
        {
            this.InitializeComponent();
            _elementsToOrder = elementsToOrder;
            // Defaults to true; set ShowIsVisible false before the window loads to hide the
            // IsVisible column.
            this.ShowIsVisible = true;
            // A missing resource key yields null from the indexer, and ToString would then throw;
            // BindingNameColumnLabel can later replace this header.
            datagridTextColumnBindingValue.Header = Application.Current.Resources["fvOrder_BindingValue"].ToString();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if(!_isCreated)
            {
                dataGrid.ItemsSource = _elementsToOrder;
                if (!this.ShowIsVisible)
                {
                    // Removal happens only at first load, so changing ShowIsVisible afterwards has
                    // no effect.
                    dataGrid.Columns.Remove(datagridTextColumnIsVisible);
                }
                _isCreated = true;
                if (OnWindowLoaded != null)
                {
                    // Fires after ItemsSource is set and the column removed, so subscribers see
                    // the final column set.
                    OnWindowLoaded(this, dataGrid);
                }
            }
        }

        public delegate void OnWindowDelegate(object sender, DataGrid dataGrid);

        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (OnWindowClosing != null)
            {
                OnWindowClosing(this, dataGrid);
            }
        }

        public event OnWindowDelegate OnWindowLoaded;

        public event OnWindowDelegate OnWindowClosing;

        public ObservableCollection<FVOrder> ElementsToOrder
        {
            get { return _elementsToOrder; }
            set { _elementsToOrder = value; }
        }

        public string ElementTypeName
        {
            get { return lblDataType.Content.ToString(); }
            set { lblDataType.Content = value; }
        }

        public bool ShowIsVisible { get; set; }

        private void BtnUpClick(object sender, RoutedEventArgs e)
        {
            int index;
            // Ascending index order keeps a selected block together: with items at 1 and 2, 1
            // moves to 0, then 2 to 1. In the reverse order the second move would undo the first.
            // ToList snapshots the selection before Move changes the collection.
            foreach (FVOrder item in dataGrid.SelectedItems.Cast<FVOrder>().OrderBy(i => _elementsToOrder.IndexOf(i)).ToList())
            {
                index = _elementsToOrder.IndexOf(item);
                // An item already at index 0 stays where it is.
                if ((index - 1) >= 0)
                {
                    _elementsToOrder.Move(index, index - 1);
                }
            }
        }

        private void BtnDownClick(object sender, RoutedEventArgs e)
        {
            int index;
            // Descending order for the same reason as moving up: the lowest item must move last.
            foreach (FVOrder item in dataGrid.SelectedItems.Cast<FVOrder>().OrderByDescending(i => _elementsToOrder.IndexOf(i)).ToList())
            {
                index = _elementsToOrder.IndexOf(item);
                if ((index + 1) < _elementsToOrder.Count)
                {
                    _elementsToOrder.Move(index, index + 1);
                }
            }
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        public string BindingNameColumnLabel
        {
            get { return _bindingNameColumnLabel; }
            // Also replaces the resource header set in the constructor.
            set { _bindingNameColumnLabel = value; datagridTextColumnBindingValue.Header = _bindingNameColumnLabel; }
        }

    }
}
