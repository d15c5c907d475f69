/*
 * Dialog that asks how a dragged trip's change should spread to other trips, with an optional
 * read-only mode. A "do not propagate" radio button enables or disables a group box of direction
 * choices through its Checked and Unchecked handlers. IsToPropagate and PropagationOrientation are
 * read from those controls after the dialog closes with OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.Domain;

namespace LanvoLor.GUI.Forms.Trips
{
    public partial class DragTripWindow
    {
        bool _isReadOnly;
        private bool _isCreated;
        /// <summary>
        /// The setter touches btnOk and btnCancel, so it can only be set after InitializeComponent
        /// has created them. Read-only hides OK and relabels Cancel with the "btnClose" resource.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                _isReadOnly = value;
                if (_isReadOnly)
                {
                    btnOk.Visibility = Visibility.Hidden;
                    btnCancel.Content = Application.Current.Resources["btnClose"].ToString();
                }
                else
                {
                    btnCancel.Content = Application.Current.Resources["btnCancel"].ToString();
                    btnOk.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// True whenever the direction group box is enabled, which the do-not-propagate radio
        /// button's handlers control.
        /// </summary>
        public bool IsToPropagate
        {
            get { return groupBoxPropagationOrientation.IsEnabled; }
        }
        /// <summary>
        /// Radio buttons are checked in a fixed order, and the first checked one wins. If none of
        /// the three direction buttons is checked, the result is DoNotPropagate.
        /// </summary>
        public PropagationOrientation PropagationOrientation
        {
            get
            {
                if (rbAllTrips.IsChecked.Value)
                    return PropagationOrientation.AllTrips;
                if (rbPreviousTrips.IsChecked.Value)
                    return PropagationOrientation.PreviousTrips;
                if (rbLaterTrips.IsChecked.Value)
                    return PropagationOrientation.LaterTrips;
                return PropagationOrientation.DoNotPropagate;
            }
        }

        #region Constructors
        public DragTripWindow()
        {
            InitializeComponent();
            IsReadOnly = false;
            _isCreated = false;
        }
        #endregion

        #region Methods
        #region Eventos
        void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                _isCreated = true;
            }
        }
        void WindowContentRendered(object sender, EventArgs e)
        {
            // Puts focus on the do-not-propagate choice once the content has been drawn.
            rbDoNotPropagate.Focus();
        }
        void btnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moving focus to OK first lets any focused input lose focus before the dialog
                // result is set.
                btnOk.Focus();
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                // Any failure while closing is reported through the shared error dialog instead of
                // being thrown.
                GistErrors.GenericError(this, ex);
            }
        }
        void btnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        #endregion

        private void RadioButtonDontPropagate_Checked(object sender, RoutedEventArgs e)
        {
            // The handler can run while InitializeComponent is still building the tree, before the
            // group box field is assigned, hence the null check.
            if(groupBoxPropagationOrientation != null)
            {
                groupBoxPropagationOrientation.IsEnabled = false;
            }
        }
        private void RadioButtonDontPropagate_Unchecked(object sender, RoutedEventArgs e)
        {
            if (groupBoxPropagationOrientation != null)
            {
                groupBoxPropagationOrientation.IsEnabled = true;
            }
        }
        #endregion
    }
}
