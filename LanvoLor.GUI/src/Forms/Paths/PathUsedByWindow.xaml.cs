/*
 * Shows the lines and trips passed in by the caller in two tabs, and opens a read-only editor for
 * a line or trip on double-click. The constructor stores the lists, and they are bound to their
 * list views on the first Loaded event. An empty list disables its tab and moves the selection to
 * the other tab. Errors while opening an editor are reported through GistErrors against this
 * window.
 */
namespace LanvoLor.GUI.Forms.Paths
{
    #region using

    using System;
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Dradetro.FieldValues.Gui;
    using LanvoLor.BusinessLogic.Generic;
    using LanvoLor.Domain;
    using LanvoLor.Domain.Network;
    using LanvoLor.Domain.Schedule;
    using LanvoLor.GUI.Forms.Lines;
    using LanvoLor.GUI.Forms.Trips;
    using LanvoLor.GUI.Help;

    #endregion using

    public partial class PathUsedByWindow : Window
    {
        #region Private and protected members

        /// <summary>
        /// Set at the end of Window_Loaded so the tabs and columns are built only once, even if
        /// Loaded is raised again.
        /// </summary>
        bool _isCreated = false;
        readonly GlElements _glElements;
        readonly GlDocument _glDocument;
        IList _lines;
        IList _trips;

        #endregion Private and protected members

        #region Constructors

        public PathUsedByWindow(GlElements glElements, IList lines, IList trips)
            : base()
        {
            this.InitializeComponent();

            GLHelp.SetGLHelp(this, GLHelp.PageType.UsedBy);

            _glDocument = glElements.GlWorld.GlDocument;
            _glElements = glElements;
            _lines = lines;
            _trips = trips;
        }

        #endregion Constructors

        #region Methods

        #region Event handlers

        #region Window evets

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                if (_lines.Count == 0)
                {
                    tabItemLines.IsEnabled = false;
                    tabItemLines.Background = (Brush)Application.Current.Resources["tabControlDisableBackground"];
                    tabItemLines.Foreground = (Brush)Application.Current.Resources["tabControlDisableForeground"];
                    // Selects tab index 1. If trips is also empty, the block below runs afterwards
                    // and sets index 0, so with both lists empty the selection ends on index 0
                    // with both tabs disabled.
                    this.tabControl.SelectedIndex = 1;
                }
                else
                {
                    fvListViewLines.CreateColumns(Line.EntityType);
                    fvListViewLines.ItemsSource = _lines;
                }

                if (_trips.Count == 0)
                {
                    tabItemTrips.IsEnabled = false;
                    this.tabControl.SelectedIndex = 0;

                    tabItemTrips.Background = (Brush)Application.Current.Resources["tabControlDisableBackground"];
                    tabItemTrips.Foreground = (Brush)Application.Current.Resources["tabControlDisableForeground"];
                }
                else
                {
                    // Trip columns use the named view viewNameForPathsUsedBy, while line columns
                    // are created from the entity type alone.
                    this.fvListViewTrips.CreateColumns(Trip.EntityType, "viewNameForPathsUsedBy");
                    fvListViewTrips.ItemsSource = _trips;
                }

                _isCreated = true;
            }
        }

        #endregion Window evets

        #region fvListViewLines

        private void fvListViewLines_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Does nothing unless exactly one line is selected, so a double-click on empty
                // space or on a multi-selection opens no editor.
                if (fvListViewLines.SelectedItem == null || fvListViewLines.SelectedItems.Count > 1)
                {
                    return;
                }

                Line line = (Line)this.fvListViewLines.SelectedItem;

                // The editor opens modally as a read-only view of the existing line, owned by this
                // window and marked as not first-level.
                EditLineWindow editLineWindow = new EditLineWindow(_glElements, line);
                editLineWindow.Title = string.Format("{0} - {1}", Application.Current.Resources["line_viewLineWindowTitle"], line.Name);
                editLineWindow.Owner = this;
                editLineWindow.IsNew = false;
                editLineWindow.IsReadOnly = true;
                editLineWindow.IsFirstLevelWindow = false;
                editLineWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any exception while building or showing the editor is reported here instead of
                // leaving the mouse handler.
                GistErrors.GenericError(this, ex);
            }
        }

        #endregion fvListViewLines

        #region fvListViewTrips

        private void fvListViewTrips_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Uses the same single-selection rule and read-only modal editor as the lines
                // list, applied to the selected trip.
                if (fvListViewTrips.SelectedItem == null || fvListViewTrips.SelectedItems.Count > 1)
                {
                    return;
                }

                Trip trip = (Trip)this.fvListViewTrips.SelectedItem;

                var editTripWindow = new EditTripWindow(_glElements, trip);
                editTripWindow.Title = string.Format("{0} - {1}", Application.Current.Resources["trip_viewTripWindowTitle"], trip.Name);
                editTripWindow.Owner = this;
                editTripWindow.IsNew = false;
                editTripWindow.IsReadOnly = true;
                editTripWindow.IsFirstLevelWindow = false;
                
                editTripWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        #endregion fvListViewTrips

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing through the button gives the caller a false dialog result.
            DialogResult = false;
            Close();
        }

        #endregion Event handlers

        //Undo setting of windows width by resizing column of tabcontrol
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // When layout has made the window wider than its set Width, the tab column grows by
            // the excess plus 10; for example, Width 600 and ActualWidth 650 widen the column by
            // 60, from 400 to 460.
            if (this.ActualWidth > this.Width)
            {
                double difference = this.ActualWidth - this.Width + 10;
                columnTabControl.Width = new GridLength(columnTabControl.Width.Value + difference);
            }
        }
        #endregion Methods
    }
}
