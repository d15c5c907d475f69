/*
 * Modal dialog that lists elements in a field-value list view, lets the user pick some, and
 * returns them as a LineSelection together with a ReportLayoutConfig. The caller fills Elements,
 * EntityType and ElementTypeName, and optionally ViewNames, before calling ShowDialog.
 * Window_Loaded then builds the columns and binds the rows. Only Generate sets generateRequested,
 * and on every other way of closing the Closing handler empties the selection, so after ShowDialog
 * the caller sees a selection only when Generate succeeded.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dradetro.FieldValues.Base;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using Dradetro.Reports.Base;
using Dradetro.WPF.UI.Controls;

namespace LanvoLor.ReportSelector
{
    /// <summary>
    /// Interaction for LineSelectorWindow.xaml
    /// </summary>
    public partial class LineSelectorWindow : Window
    {
        public LineSelectorWindow()
        {
            InitializeComponent();
            // An empty ViewNames makes Window_Loaded build the default columns for EntityType.
            ViewNames = string.Empty;
            // Each window gets its own layout config; the break-page checkbox toggles it and the
            // caller reads it back after ShowDialog.
            Config = new ReportLayoutConfig();
            // Any close other than Generate clears the selection so no report runs.
            Closing += (s, args) => { if (!generateRequested) fvListView.SelectedItems.Clear(); };
        }

        /// <summary>
        /// Set only by btnGenerate_Click, just before Close, so the Closing handler can tell
        /// Generate apart from any other close.
        /// </summary>
        private bool generateRequested;

        #region Public properties
        public ReportLayoutConfig Config { get; set; }

        public string ElementTypeName { get; set; }

        public string ViewNames { get; set; }

        public EntityType EntityType { get; set; }

        public IEnumerable Elements { get; set; }

        /// <summary>
        /// Gets the selected elements.
        /// </summary>
        /// <value>The selected elements.</value>
        public IList SelectedElements
        {
            // Returns the list view's own SelectedItems collection, the same one the Closing
            // handler clears.
            get { return fvListView.SelectedItems; }
        }

        public Boolean HasEmptyTrips
        {
            get
            {
                return (Boolean)cbkEmptyTrips.IsChecked;
            }
            set
            {
                cbkEmptyTrips.IsChecked = value;
            }


        }

        public LineSelection LineSelection
        {
            get
            {
                // A new LineSelection is built on every read: each selected item is cast to Line,
                // and the empty-trips checkbox state is copied onto the result.
                var ret = new LineSelection();
                foreach(Line line in SelectedElements)
                {
                    ret.Add(line);
                }
                ret.HasEmptyTrips = HasEmptyTrips;
                return ret;
            }
        }

        /// <summary>
        /// Sets the Visibility of CheckBox cbkBreakPage
        /// </summary>
        public Visibility ShowLabelForBreak
        {
            get { return cbkBreakPage.Visibility; }

            set { cbkBreakPage.Visibility = value; }
        }

        public String BreakPageLabel
        {
            get { return cbkBreakPage.Content.ToString(); }

            set { cbkBreakPage.Content = value; }
        }

        #endregion

        #region Events handlers
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            lbElementType.Content = ElementTypeName + ":";

            if (ViewNames == string.Empty)
            {
                fvListView.CreateColumns(EntityType);
            }
            else
            {
                fvListView.CreateColumns(EntityType, ViewNames);
            }

            fvListView.ItemsSource = Elements;

            // Fills the statusItem format from the window resources with the total count and then
            // the selected count; for example, 12 rows with none selected passes 12 and 0.
            statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count, Resources);

        }

        private void btnGenerate_Click(object sender, RoutedEventArgs e)
        {
            if (fvListView.SelectedItem == null || fvListView.SelectedItems.Count == 0)
            {
                Messages.ShowError(GetWindow(this), Title, Resources["selection_SelectAnyElement"].ToString());
                return;
            }

            Cursor = Cursors.Wait;

            // The flag must be set before Close, because Close raises Closing and the handler
            // would otherwise clear the selection.
            generateRequested = true;
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            fvListView.SelectedItems.Clear();
            Close();
        }

        private void fvListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count, Resources);
        }

        private void cbkBreakPage_Click(object sender, RoutedEventArgs e)
        {
            // Flips the stored value on each click instead of reading the checkbox, so it starts
            // from the ReportLayoutConfig default.
            this.Config.BreakNewPage = !this.Config.BreakNewPage;
        }

        private void cbkEmptyTrips_Click(object sender, RoutedEventArgs e)
        {

        }

        #endregion


    }
}
