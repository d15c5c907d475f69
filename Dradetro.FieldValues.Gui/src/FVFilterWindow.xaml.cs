/*
 * Hosts a filter-editing control (fvFilter) in a dialog and applies the edited MultiFilter to an
 * ICollectionView supplied by the caller. The caller sets EntityType, ViewNames, Filter and
 * CollectionView before showing the window. All of these forward to fvFilter except
 * CollectionView, which is kept here. View installs a predicate that stays on the view after the
 * window closes. Select runs the filter once to raise SelectItem for each match and then removes
 * it. Clear drops the predicate and resets fvFilter, and Close or Escape end the dialog with
 * DialogResult false.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;



namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// Interaction logic for FVFilterWindow.xaml
    /// </summary>
    public partial class FVFilterWindow : Window        
    {
        /// <summary>
        /// Set through CollectionView. The View, Select and Clear handlers all act on it, so it
        /// must be assigned before any of those buttons is used.
        /// </summary>
        private ICollectionView _collectionView;
        public delegate void Select(IFieldValues element);
        /// <summary>
        /// Raised from MySelection once for each item of the view that passes the filter, while the
        /// refresh started by btnSelect_Click runs.
        /// </summary>
        public event Select SelectItem;
        public delegate void UpdateDefaultFilter(bool isDefault);
        public event UpdateDefaultFilter OnUpdateDefaultFilter;


        public FVFilterWindow()
        {            
            this.InitializeComponent();
            // Gives the filter control a reference back to this window.
            this.fvFilter.Owner = this;
            

            //Add key gestures
            
            System.Windows.Input.KeyGesture keyGestureCut = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Escape);
            
            // Escape is bound to the close handler through a routed command. Pressing it ends the
            // dialog with DialogResult false, just like the close button.
            System.Windows.Input.RoutedCommand routedCommandCut = new System.Windows.Input.RoutedCommand();
            routedCommandCut.InputGestures.Add(keyGestureCut);            
            
            this.CommandBindings.Add(new System.Windows.Input.CommandBinding(routedCommandCut, this.btnClose_Click));
        }

        //Properties
        public Dradetro.FieldValues.Base.EntityType EntityType
        {
            get
            {
                return fvFilter.EntityType;
            }
            set
            {
                fvFilter.EntityType = value;
            }
        }
        
        public string ViewNames
        {
            get
            {
                return fvFilter.ViewName;
            }
            set
            {
                fvFilter.ViewName = value;
            }
        }     

        public bool? IsDefaultFilter
        {
            get;
            set;
        }

        public Dradetro.FieldValues.Base.MultiFilter Filter
        {
            get
            {
                return this.fvFilter.Filter;
            }
            set
            {
                fvFilter.Filter = value;
            }
        }

        public ICollectionView CollectionView
        {
            get
            {
                return _collectionView;
            }
            set
            {
                _collectionView = value;
            }
        }

        //private internal methods
        private bool MyFilter(Object param)
        {            
             // Every item in the view must implement IFieldValues. Otherwise the cast throws while
             // the view refreshes, and btnView_Click reports the error.
             return  fvFilter.Filter.Verify((IFieldValues)param);
        }

        private bool MySelection(Object param)
        {
            // Used as a temporary predicate. Besides answering the view, it notifies SelectItem
            // subscribers of each item that passes.
            if(fvFilter.Filter.Verify((IFieldValues)param))
            {
                if (SelectItem != null)
                {
                    SelectItem((IFieldValues)param);
                }
                return true;
            }
            
            return false;
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Removes any predicate set by btnView_Click, then resets the conditions held in
            // fvFilter.
            CollectionViewSource.GetDefaultView(_collectionView).Filter = null;
            fvFilter.ClearFilter();            
        }


        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Assigning Filter makes the view refresh at once, so MyFilter runs here and any
                // exception it throws lands in the catch. The predicate stays on the view after
                // the window closes. Setting DialogResult requires the window to have been opened
                // with ShowDialog.
                _collectionView.Filter = new Predicate<Object>(this.MyFilter);
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                // The error is shown with the owner's title, so Owner must be set for this path.
                Dradetro.WPF.UI.Controls.Messages.ShowError(Owner, Owner.Title, ex.Message);
            }
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The refresh triggered by this assignment calls MySelection for each item, which
                // raises SelectItem for every match. Clearing the filter right after leaves the
                // view unfiltered, so only the events remain.
                _collectionView.Filter = new Predicate<Object>(this.MySelection);
                _collectionView.Filter = null;
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                Dradetro.WPF.UI.Controls.Messages.ShowError(Owner, Owner.Title, ex.Message);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e )
        {
            this.DialogResult = false;
            this.Close();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Merges the window's resources into the filter control's own. Resource lookups made
            // from fvFilter then also find the entries defined on this window.
            this.fvFilter.Resources.MergedDictionaries.Add(this.Resources);
        }

    }
}
