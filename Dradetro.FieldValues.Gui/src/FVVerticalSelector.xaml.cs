/*
 * Two-list picker: an available list and a selected list, whose moves, ordering and change
 * tracking are delegated to an FVSelectorBehavior built over both list views. Callers set
 * EntityType, IsList, AvailableElements and CurrentElements before the control loads; the setters
 * only append to staging lists, which are handed to the behavior once on the first Loaded. Getters
 * read back from the list views, and the behavior's events are forwarded to empty virtual hooks
 * for subclasses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// Lógica de interacción para FVVerticalSelector.xaml
    /// </summary>
    public partial class FVVerticalSelector: UserControl
    {

        public FVVerticalSelector()
        {
            InitializeComponent();
            _isList = false;
            _currentElements = new List<IFieldValues>();
            _availableElements = new List<IFieldValues>();
            // Must follow InitializeComponent, because the list views it wraps exist only after
            // that call.
            _selectorBehavior = new FVSelectorBehavior(fvListViewAvailableElements, fvListViewSelectElements);
            _selectorBehavior.AddedElement += _selectorBehavior_AddedElement;
            _selectorBehavior.RemovedElement += _selectorBehavior_RemovedElement;
            _selectorBehavior.ChangedElement += _selectorBehavior_ChangedElement;
            _isCreate = false;
        }

        public EntityType EntityType
        {
            get { return _entityType; }
            set { _entityType = value; }
        }

        public bool IsList
        {
            get { return _isList; }
            set 
            { 
                _isList = value;
                // Also pushed to the selected-items list view.
                fvListViewSelectElements.IsList = value;
            }
        }

        public IEnumerable AvailableElements
        {
            get 
            {
                // Lazy iterator over the list view's Items rather than the staging list, so each
                // enumeration reflects moves made so far; items that are not IFieldValues would
                // throw when cast.
                foreach (IFieldValues item in fvListViewAvailableElements.Items)
                {
                    yield return item;
                }
            }
            set 
            {
                // Appends instead of replacing: assigning twice duplicates elements, null throws,
                // and anything assigned after the first load never reaches the list.
                foreach (var item in value)
                {
                    _availableElements.Add((IFieldValues)item);
                }
            }
        }

        public IEnumerable CurrentElements
        {
            get 
            {
                foreach (IFieldValues item in fvListViewSelectElements.Items)
                {
                    yield return item;
                }
            }
            set 
            {
                foreach (var item in value)
                {
                    _currentElements.Add((IFieldValues)item);
                }
            }
        }

        public IEnumerable AddedElements
        {
            get
            {
                if (_selectorBehavior == null)
                {
                    return null;
                }
                return _selectorBehavior.AddedElements;
            }
        }

        public IEnumerable RemovedElements
        {
            get
            {
                if (_selectorBehavior == null)
                {
                    return null;
                }
                return _selectorBehavior.RemovedElements;
            }
        }

        public IDictionary<IFieldValues, int> ChangedElements
        {
            get
            {
                if (_selectorBehavior == null)
                {
                    return null;
                }
                return _selectorBehavior.ChangedElements;
            }
        }

        public void ApplyFilterToAvailableElements(Predicate<object> filter)
        {
            // Uses the default view of the available list's source; in WPF that view is shared
            // with any other control bound to the same collection.
            ICollectionView view = CollectionViewSource.GetDefaultView(fvListViewAvailableElements.ItemsSource);
            // With no view, for example before a source is set, the filter is dropped silently.
            if (view != null)
            {
                view.Filter = filter;
            }
        }

        private void VSelectorControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once in WPF; this flag makes setup run only on the first.
            if (! _isCreate)
            {
                if (_isList)
                {
                    btnDown.Visibility = Visibility.Visible;
                    btnUp.Visibility = Visibility.Visible;
                }
                else 
                {
                    // Hidden rather than Collapsed, so the buttons keep their layout space.
                    btnDown.Visibility = Visibility.Hidden;
                    btnUp.Visibility = Visibility.Hidden;
                }
   
                // Without an entity type neither list is filled.
                if (this.EntityType != null)
                {
                    _selectorBehavior.RefreshFvListViewSelectElements(_entityType, _currentElements);
                    _selectorBehavior.RefreshFvListViewAvailableElements(_entityType, _availableElements);
                }
                _isCreate = true;
            }
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Passes false for the current selection; Select All passes true.
            _selectorBehavior.OnSelect(false);
            // Focus follows the items to the list that received them.
            fvListViewSelectElements.Focus();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            _selectorBehavior.OnSelect(true);
            fvListViewSelectElements.Focus();
        }

        private void btnUnSelect_Click(object sender, RoutedEventArgs e)
        {
            _selectorBehavior.OnUnSelect(false);
            fvListViewAvailableElements.Focus();
        }

        private void btnUnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            _selectorBehavior.OnUnSelect(true);
            fvListViewAvailableElements.Focus();
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            _selectorBehavior.OnUp();
            fvListViewSelectElements.Focus();
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            _selectorBehavior.OnDown();
            fvListViewSelectElements.Focus();
        }

        private void fvListViewSelectElements_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking a selected item unselects it, just like the Unselect button.
            _selectorBehavior.OnUnSelect(false);
            this.fvListViewSelectElements.Focus();
        }

        private void fvListViewAvailableElements_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking an available item selects it, just like the Select button.
            _selectorBehavior.OnSelect(false);
            this.fvListViewAvailableElements.Focus();
        }

        private void _selectorBehavior_AddedElement(object sender, FVSelectorRoutedEventArgs e)
        {
            // Each behavior event is passed to its virtual hook; the change event also carries the
            // index.
            this.OnAddedElement(e.Element);
        }

        private void _selectorBehavior_RemovedElement(object sender, FVSelectorRoutedEventArgs e)
        {
            this.OnRemovedElement(e.Element);
        }

        private void _selectorBehavior_ChangedElement(object sender, FVSelectorRoutedEventArgs e)
        {
            this.OnChangedElement(e.Element, e.Index);
        }

        /// <summary>
        /// Empty hooks; subclasses override them to react to additions, removals or reordering.
        /// </summary>
        protected virtual void OnAddedElement(object element)
        { }

        protected virtual void OnRemovedElement(object element)
        { }

        protected virtual void OnChangedElement(object element, int index)
        { }

        private EntityType _entityType;
        /// <summary>
        /// Staging lists filled by the property setters and given to the behavior on first load.
        /// </summary>
        private List<IFieldValues> _availableElements;
        private List<IFieldValues> _currentElements;
        private FVSelectorBehavior _selectorBehavior;
        private bool _isList;
        private bool _isCreate;
    }
}
