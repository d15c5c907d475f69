/*
 * Lets the user move IFieldValues items between an available list and a selected list, with up and
 * down reordering of the selected list when IsList is set. Callers fill EntityType,
 * AvailableElements and CurrentElements before the control loads; the first Loaded passes the
 * buffered lists to FVSelectorBehavior, which fills both list views and tracks added, removed and
 * changed elements. Buttons and double-clicks forward to the behavior, and its events are passed
 * to overridable On methods.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// Interaction logic for FVHorizontalSelector.xaml
    /// </summary>
    public partial class FVHorizontalSelector : UserControl
    {        
        private EntityType _entityType;
        /// <summary>
        /// Buffers filled by the AvailableElements and CurrentElements setters; they reach the list
        /// views only in the first Loaded.
        /// </summary>
        private List<IFieldValues> _availableElements;
        private List<IFieldValues> _currentElements;
        private FVSelectorBehavior _selectorBehavior;
        private bool _isList;
        private bool _isCreate;

        public FVHorizontalSelector()
        {
            InitializeComponent();
            _isList = false;
            _currentElements = new List<IFieldValues>();
            _availableElements = new List<IFieldValues>();
            // Built right after InitializeComponent because it needs both list views, so it is set
            // from construction on.
            _selectorBehavior = new FVSelectorBehavior(this.fvListViewAvailableElements, this.fvListViewSelectElements);
            _selectorBehavior.AddedElement += new FVSelectorRoutedEvent(_selectorBehavior_AddedElement);
            _selectorBehavior.RemovedElement += new FVSelectorRoutedEvent(_selectorBehavior_RemovedElement);
            _selectorBehavior.ChangedElement += new FVSelectorRoutedEvent(_selectorBehavior_ChangedElement);
            _isCreate = false;
        }

        public EntityType EntityType
        {
            get { return _entityType; }
            set { _entityType = value; }
        }        

        /// <summary>
        /// False hides the up and down column by giving it zero width; setting true later does not
        /// restore that width.
        /// </summary>
        public bool IsList
        {
            get { return _isList; }
            set 
            {
                _isList = value;
                this.fvListViewSelectElements.IsList = value;
                if (!_isList)
                {
                    this.columnUpDown.Width = new GridLength(0);
                }
            }
        }

        /// <summary>
        /// The getter reads the list view's current items, while the setter appends to the buffer,
        /// so each set adds to earlier ones and a read before load does not return what was set.
        /// </summary>
        public IEnumerable AvailableElements
        {
            get 
            { 
                foreach(IFieldValues element in this.fvListViewAvailableElements.Items)
                {
                    yield return element;
                }
            }
            set 
            {
                foreach (IFieldValues e in value)
                {
                    _availableElements.Add(e);
                }
            }
        }

        public IEnumerable CurrentElements
        {
            get 
            {
                foreach (IFieldValues element in this.fvListViewSelectElements.Items)
                {
                    yield return element; 
                }
            }
            set 
            {
                foreach (IFieldValues e in value)
                {
                    _currentElements.Add(e);
                }
            }
        }

        /// <summary>
        /// Elements the user moved into the selected list, as tracked by the behavior.
        /// </summary>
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

        /// <summary>
        /// Maps each reordered element to an int index, as tracked by the behavior.
        /// </summary>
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

        /// <summary>
        /// Empty hooks for derived controls, called when the behavior reports an added, removed or
        /// reordered element.
        /// </summary>
        protected virtual void OnAddedElement(object element)
        { 
        }

        protected virtual void OnRemovedElement(object element)
        { 
        }

        protected virtual void OnChangedElement(object element, int index)
        { 
        }                              

        /// <summary>
        /// Runs setup once: shows the up and down buttons only for list mode and fills both list
        /// views only when EntityType is set.
        /// </summary>
        private void HSelectorControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreate)
            {
                if (_isList)
                {
                    this.btnDown.Visibility = Visibility.Visible;
                    this.btnUp.Visibility = Visibility.Visible;
                }
                else 
                {
                    this.btnDown.Visibility = Visibility.Hidden;
                    this.btnUp.Visibility = Visibility.Hidden;
                }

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
            // False moves only the selected items; the Select All button passes true to move all
            // of them.
            _selectorBehavior.OnSelect(false);
            this.fvListViewSelectElements.Focus();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            _selectorBehavior.OnSelect(true);
            this.fvListViewSelectElements.Focus();
        }

        private void btnUnSelect_Click(object sender, RoutedEventArgs e)
        {
            _selectorBehavior.OnUnSelect(false);
            this.fvListViewAvailableElements.Focus();
        }

        private void btnUnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            _selectorBehavior.OnUnSelect(true);
            this.fvListViewAvailableElements.Focus();
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            _selectorBehavior.OnUp();
            this.fvListViewSelectElements.Focus();
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            _selectorBehavior.OnDown();
            this.fvListViewSelectElements.Focus();
        }

        /// <summary>
        /// Double-clicking in the selected list removes the item, and double-clicking in the
        /// available list adds it.
        /// </summary>
        private void fvListViewSelectElements_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _selectorBehavior.OnUnSelect(false);
            this.fvListViewSelectElements.Focus();
        }

        private void fvListViewAvailableElements_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _selectorBehavior.OnSelect(false);
            this.fvListViewAvailableElements.Focus();
        }

        /// <summary>
        /// Relays each behavior event to the matching On method, passing the element and, for a
        /// reorder, its index.
        /// </summary>
        private void _selectorBehavior_AddedElement(object sender, FVSelectorRoutedEventArgs e)
        {
            OnAddedElement(e.Element);
        }

        private void _selectorBehavior_RemovedElement(object sender, FVSelectorRoutedEventArgs e)
        {
            OnRemovedElement(e.Element);
        }

        private void _selectorBehavior_ChangedElement(object sender, FVSelectorRoutedEventArgs e)
        {
            OnChangedElement(e.Element, e.Index);
        }        
    }
}
