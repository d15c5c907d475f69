/*
 * Mirrors a filter tree in a WPF TreeView. Each item wraps either a MultiFilter, whose child
 * filters become child items built recursively at construction, or a Condition, which stays a
 * leaf. Adding, removing, moving, clearing and toggling IsNot or IsOr through an item change both
 * its Items and the wrapped MultiFilter, so the two lists keep the same order. Headers are rebuilt
 * from localized strings in the shared ResourceDictionary, and every child learns its parent
 * through ParentItem, which CreateItem sets.
 */
using Dradetro.FieldValues.Base;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using Condition = Dradetro.FieldValues.Base.Condition;


namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// A tree node bound to one Filter; _isNot and _isOr are copied from the filter at construction
    /// and kept in step by the IsNot and IsOr setters.
    /// </summary>
    public class FVTreeViewItem : TreeViewItem
    {
        Filter _filter;
        FVTreeViewItem _parentItem;
        bool _isRoot;
        bool _isNot;
        bool _isOr;
        ResourceDictionary _resources;

        #region Constructors
        /// <summary>
        /// Builds the header and then one child item per entry in filter.Filters, recursing into
        /// nested groups; ParentItem stays null until a parent's CreateItem sets it.
        /// </summary>
        public FVTreeViewItem(MultiFilter filter, ResourceDictionary resources)
        {
            _resources = resources;
            _filter = filter;
            _isNot = filter.IsNot;
            _isOr = filter.IsOr;
            _isRoot = false;
            _parentItem = null;
            SetHeader();
            AddChildren();
        }
        /// <summary>
        /// A Condition item never gets children, and its _isOr stays false.
        /// </summary>
        public FVTreeViewItem(Condition filter, ResourceDictionary resources)
        {
            _resources = resources;
            _isNot = filter.IsNot;
            _filter = filter;
            _isRoot = false;
            SetHeader();
        }
        #endregion
        #region Methods
        /// <summary>
        /// For a negated OR group the header reads "&lt;filterNotValue&gt; &lt;filter&gt;
        /// &lt;filterRbtOr&gt;"; each key must exist in _resources, because the looked-up value is
        /// ToString'ed directly.
        /// </summary>
        public void SetHeader()
        {
            // The header is reset first because every branch appends with +=, and appending to a
            // null Header yields just the appended text.
            Header = null;
            if (_filter is MultiFilter)
            {
                if (((MultiFilter)_filter).IsNot)
                {
                    this.Header = _resources["filterNotValue"].ToString() + " ";
                }
                this.Header += _resources["filter"].ToString() + " ";

                if (((MultiFilter)_filter).IsOr)
                {
                    this.Header += _resources["filterRbtOr"].ToString();
                }
                else
                {
                    this.Header += _resources["filterRbtAnd"].ToString();
                }
            }
            else if (_filter is Condition)
            {
                // Replace is case-sensitive and swaps every "NOT" in the condition's text for the
                // localized word.
                this.Header += _filter.ToString().Replace("NOT", _resources["filterNotValue"].ToString());
            }
        }
        #endregion
        #region Properties
        public bool IsOr
        {
            get
            {
                return _isOr;
            }
            set
            {
                _isOr = value;
                // Only a MultiFilter has an IsOr, so on a Condition item only the cached flag
                // changes and the header is left alone.
                if (_filter is MultiFilter)
                {
                    ((MultiFilter)_filter).IsOr = value;
                    SetHeader();
                }
            }
        }

        public bool IsNot
        {
            get
            {
                return _isNot;
            }
            set
            {
                _isNot = value;
                // IsNot exists on both kinds of filter, so it is always pushed to the model.
                _filter.IsNot = value;
                SetHeader();
            }
        }
        public bool IsMultiFilterItem
        {
            get
            {
                if (_filter is MultiFilter)
                {
                    return true;
                }
                return false;
            }
        }
        public bool IsConditionItem
        {
            get
            {
                if (_filter is Condition)
                {
                    return true;
                }
                return false;
            }
        }
        public bool IsRoot
        {
            set
            {
                _isRoot = value;
            }
            get
            {
                return _isRoot;
            }
        }
        public FVTreeViewItem ParentItem
        {
            get
            {
                return _parentItem;
            }
            set
            {
                _parentItem = value;
            }
        }
        public Filter Filter
        {
            get
            {
                return _filter;
            }
        }
        private void AddChildren()
        {
            Filter filterChild;
            foreach (Base.IFilter item in ((MultiFilter)_filter).Filters)
            {
                filterChild = (Filter)item;
                // False because these children already exist in the MultiFilter; adding them again
                // would duplicate them in the model.
                AddFilterChild(filterChild, false);
            }
        }
        private void AddFilterChild(Filter filterChild, bool addToParentFilter)
        {
            CreateItem(filterChild);
            this.Items.Add(CreateItem(filterChild));
            IsExpanded = true;
            // True when a new filter is added through AddFilter, so the model gains it too.
            if (addToParentFilter)
            {
                ((MultiFilter)_filter).AddFilter(filterChild);
            }
        }
        /// <summary>
        /// Returns a new item wrapping the child, marked selected and with ParentItem pointing at
        /// this item.
        /// </summary>
        private FVTreeViewItem CreateItem(Filter filterChild)
        {
            FVTreeViewItem item = null;
            if (filterChild is MultiFilter)
            {
                item = new FVTreeViewItem((MultiFilter)filterChild, _resources);
            }
            else if (filterChild is Condition)
            {
                item = new FVTreeViewItem((Condition)filterChild, _resources);
            }
            item.IsSelected = true;
            item.ParentItem = this;
            return item;
        }
        /// <summary>
        /// Inserts at the same index in Items and in the MultiFilter, which keeps both aligned; the
        /// new item is selected and collapsed.
        /// </summary>
        private void InsertFilter(int index, Filter filterChild)
        {
            FVTreeViewItem itemFVTreeViewItem = CreateItem(filterChild);
            this.Items.Insert(index, itemFVTreeViewItem);
            IsExpanded = true;
            ((MultiFilter)_filter).InsertFilter(index, filterChild);
            itemFVTreeViewItem.IsSelected = true;
            itemFVTreeViewItem.IsExpanded = false;
        }
        /// <summary>
        /// Works on the selected item: a Condition hands the new filter to its parent group as a
        /// sibling, and a MultiFilter takes it as its last child; both paths add it to the model.
        /// </summary>
        public void AddFilter(Filter filter)
        {
            if (Filter is Condition)
            {
                ParentItem.AddFilterChild(filter, true);
            }
            else if (Filter is MultiFilter)
            {
                this.AddFilterChild(filter, true);
            }
            this.UpdateLayout();
            this.InvalidateVisual();
        }
        /// <summary>
        /// Changes nothing unless item is a direct child of this item; the visual is invalidated in
        /// either case.
        /// </summary>
        public void RemoveFilter(FVTreeViewItem item)
        {
            if (item.ParentItem == this)
            {
                item.ParentItem = null;
                ((MultiFilter)_filter).RemoveFilter(item.Filter);
                this.Items.Remove(item);
            }
            this.InvalidateVisual();
        }
        /// <summary>
        /// Moves a child one place earlier: for index 2 the item is removed and a new
        /// FVTreeViewItem for the same Filter is inserted at 1, so it comes back selected and
        /// collapsed.
        /// </summary>
        public void UpFilter(FVTreeViewItem item)
        {
            Filter f = item.Filter;
            int index = this.Items.IndexOf(item);
            if (index - 1 >= 0)
            {
                RemoveFilter(item);
                InsertFilter(index - 1, f);
            }
        }
        public void DownFilter(FVTreeViewItem item)
        {
            Filter f = item.Filter;
            int index = this.Items.IndexOf(item);
            // The bound is checked before removal. With 3 items and index 1, removal leaves 2, and
            // reinserting at 2 puts the filter at the end.
            if (index + 1 < this.Items.Count)
            {
                RemoveFilter(item);
                InsertFilter(index + 1, f);
            }
        }
        /// <summary>
        /// Empties both the tree items and the MultiFilter; this needs a MultiFilter item, since
        /// the cast throws for a Condition.
        /// </summary>
        public void Clear()
        {
            this.Items.Clear();
            ((MultiFilter)_filter).Clear();
            SetHeader();
        }
        #endregion
    }
}
