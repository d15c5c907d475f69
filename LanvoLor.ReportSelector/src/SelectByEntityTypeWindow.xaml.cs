/*
 * Modal dialog, shared by several report selectors, for picking elements of one entity type from a
 * field-value list view; the picks come back as a plain IList along with a ReportLayoutConfig. The
 * caller sets Elements, EntityType and ElementTypeName, and optionally ViewNames and the
 * break-page label or visibility, before ShowDialog. Window_Loaded builds the columns and binds
 * the rows. The flag set by Generate decides whether the Closing handler keeps or clears the
 * selection.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dradetro.FieldValues.Base;
using Dradetro.Reports.Base;
using Dradetro.WPF.UI.Controls;

namespace LanvoLor.ReportSelector
{
    /// <summary>
    /// Interaction for SelectByEntityTypeWindow.xaml
    /// </summary>
    public partial class SelectByEntityTypeWindow : Window
    {
        public SelectByEntityTypeWindow()
        {
            InitializeComponent();
            // When this stays empty, Window_Loaded builds the default columns for EntityType
            // instead of named views.
            ViewNames = string.Empty;
            Config = new ReportLayoutConfig();
            // Any close other than Generate clears the selection so no report runs.
            Closing += (s, args) => { if (!generateRequested) fvListView.SelectedItems.Clear(); };
        }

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
            // Hands out the same collection the Closing handler empties, so callers see nothing
            // unless Generate closed the window.
            get { return fvListView.SelectedItems; }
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

            // For example, an ElementTypeName of "X" is shown as "X:".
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

            statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count, Resources);

        }

        private void btnGenerate_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, an error is shown and the window stays open, leaving
            // generateRequested false.
            if(fvListView.SelectedItem == null || fvListView.SelectedItems.Count == 0)
            {
                Messages.ShowError(GetWindow(this), Title, Resources["selection_SelectAnyElement"].ToString());
                return;
            }

            Cursor = Cursors.Wait;

            generateRequested = true;
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
           // generateRequested is still false here, so the Closing handler clears the selection on
           // this path as well.
           fvListView.SelectedItems.Clear();
           Close();
        }

        private void fvListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count, Resources);
        }

        private void cbkBreakPage_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the stored flag on every click, starting from the ReportLayoutConfig
            // default.
            Config.BreakNewPage = !Config.BreakNewPage;
        }

        #endregion
    }
}
