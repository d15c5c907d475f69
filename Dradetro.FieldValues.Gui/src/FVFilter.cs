/*
 * Builds a filter over an entity type's fields in two ways: from the values edited in fieldsEditor
 * on the first tab, or as a tree of conditions and AND/OR sub-groups in tvwConditions. On first
 * load the control passes EntityType and ViewName to fieldsEditor and fvFilterOptions and shows
 * the existing _filter as the tree root. Button handlers add, remove and reorder items under the
 * selected tree node and open or save the filter through Utils. Reading Filter while the first tab
 * is selected rebuilds _filter from the editor, so Filter must already hold a MultiFilter by then.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Dradetro.FieldValues.Base;
using Microsoft.Win32;
using Dradetro.WPF.UI.Controls;
using Condition = Dradetro.FieldValues.Base.Condition;

namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// Interaction logic for FVFilter.xaml
    /// </summary>
    public partial class FVFilter : UserControl
    {
        /// <summary>
        /// Entity type whose views and fields drive the editor, the options panel and
        /// CreateSimpleFilter; it reaches the child controls only in the first Loaded, so setting
        /// it later does not reconfigure them.
        /// </summary>
        private EntityType _entityType;
        /// <summary>
        /// Root filter shown as the tree root; btnOpen_Click replaces it and CreateSimpleFilter
        /// clears and refills it.
        /// </summary>
        private MultiFilter _filter;
        /// <summary>
        /// Guards the one-time setup in UserControl_Loaded, since WPF raises Loaded again each time
        /// the control re-enters a visual tree.
        /// </summary>
        private bool _isCreated;

        public FVFilter()
        {
            InitializeComponent();
            _isCreated = false;
            // View used by GetView when the caller sets no other name before the control loads.
            this.ViewName = "default";
        }

        /// <summary>
        /// Window used as the parent and title source for error messages from btnOpen_Click only.
        /// </summary>
        internal Window Owner { get; set; }

        public EntityType EntityType 
        { 
            get { return _entityType; }
            set { _entityType = value; }
        }

        public string ViewName { get; set; }

        public MultiFilter Filter 
        { 
            get
            {
                // Tab 0 is the simple editor tab; the filter is rebuilt on every read so it
                // reflects current editor values, while on other tabs _filter is returned as it
                // stands.
                if (this.tabControl.SelectedIndex == 0)
                {
                    CreateSimpleFilter();
                }

                return _filter; 
            }
            set { _filter = value; }
        }

        /// <summary>
        /// Clears _filter and adds one Condition for each field of the view that the editor reports
        /// as changed, in view order; unchanged fields add nothing. A failed range check throws out
        /// of the Filter getter to its caller.
        /// </summary>
        private void CreateSimpleFilter()
        {
            _filter.Clear();

            IField field;
            string conditionOperator;
            object minValue;
            object maxValue;
            foreach (string s in this.EntityType.GetView(this.ViewName))
            {
                field = this.EntityType.GetField(s);

                if (this.fieldsEditor.IsChanged(field.Name))
                {
                    // Text-like fields default to a contains match; booleans, numeric, time, int,
                    // date and colour types switch to an equality match below.
                    conditionOperator = Properties.Settings.Default.ConditionOperatorContains;
                    if (field.FieldType.Type == typeof(bool) ||
                               field.FieldType is FTInt ||
                               field.FieldType is FTFloat ||
                               field.FieldType is FTIntNullable ||
                               field.FieldType is FTDoubleNullable ||
                               field.FieldType is FTDouble ||
                               field.FieldType is FTDecimalNullable ||
                               field.FieldType is FTDecimal ||
                               field.FieldType is FTIntTime ||
                               field.FieldType.Type == typeof(int) ||
                               field.FieldType.Type == typeof(DateTime) ||
                               field.FieldType.Type == typeof(SolidColorBrush) ||
                               field.FieldType.Type == typeof(System.Drawing.Color))
                    {
                        conditionOperator = Properties.Settings.Default.ConditionOperatorEqual;
                    }

                    minValue = null;
                    maxValue = null;
                    // Verify also hands back the numeric limits so the error message below can
                    // quote them.
                    if (Verify(field, out minValue, out maxValue))
                    {
                        string reference = field.Name;
                        string text = string.Empty;

                        // Reference fields are filtered on their Binding path rather than on the
                        // field name.
                        if (field.FieldType.IsReference)
                        {
                            reference = field.Binding;
                        }                        

                        // Time fields keep the int value for matching but carry display text
                        // formatted by IntTimeConverter as "hh:mm".
                        if (field.FieldType is FTIntTime)
                        {
                            int v = (int)fieldsEditor.GetValue(field.Name);
                            WPF.UI.Converters.IntTimeConverter c = new WPF.UI.Converters.IntTimeConverter();
                            text = c.Convert(v, typeof(int), "hh:mm", null).ToString();
                            _filter.AddFilter(new Condition(reference, ResourcesManager.GetLabel(Application.Current.Resources, field), FilterManager.GetConditionOperator(
                                conditionOperator, field.FieldType.Name, this.Resources), v, text));
                        }
                        else if (!field.FieldType.IsEnum)
                        {
                            // Other non-enum fields pass the raw editor value and no display text.
                            _filter.AddFilter(new Condition(reference, ResourcesManager.GetLabel(Application.Current.Resources, field),
                                FilterManager.GetConditionOperator(conditionOperator, field.FieldType.Name,
                                this.Resources),
                                fieldsEditor.GetValue(field.Name)));
                        }
                        else if (field.FieldType.IsEnum)
                        {
                            // Enum values are stored as int; the display text comes from the label
                            // resource of the item whose Value matches, stays empty when none
                            // matches, and is the last match when several do.
                            IEnum e = (IEnum)field.FieldType;
                            int v = (int)fieldsEditor.GetValue(field.Name);
                            foreach(IEnumItem item in e.EnumItems)
                            {
                                if (item.Value == v)
                                {
                                    text = Application.Current.Resources[item.LabelKey].ToString();
                                }                                
                            }

                            _filter.AddFilter(new Condition(reference, ResourcesManager.GetLabel(Application.Current.Resources, field), FilterManager.GetConditionOperator(
                                conditionOperator, field.FieldType.Name, this.Resources), v, text));
                        }                        
                    }
                    else
                    {
                        // Both limits are set only when Verify took one of its numeric branches;
                        // e.g. an int field limited to 0 and 100 holding 150 yields the
                        // filterLimitError text formatted with the field label, "0" and "100".
                        if (minValue != null && maxValue != null)
                        {
                            string error = string.Format(this.Resources["filterLimitError"].ToString(),
                                Application.Current.Resources[field.LabelKey].ToString(),
                                minValue.ToString(), maxValue.ToString());

                            throw new Exception(error);       
                        }
                        else
                        {
                            throw new Exception();
                        }                                                                                            
                    }
                }
            }
        }

        /// <summary>
        /// Checks the editor value against the field type's numeric limits; non-numeric types skip
        /// the check and report true with both limits null. Each branch casts the value to that
        /// branch's exact type, so the editor is expected to return a value of the field's own
        /// type.
        /// </summary>
        private bool Verify(IField selectedField, out object minValue, out object maxValue)
        {
            bool verify = true;
            object min = null;
            object max = null;

            if (selectedField.FieldType is FTInt || selectedField.FieldType is FTFloat ||
                selectedField.FieldType is FTIntNullable || selectedField.FieldType is FTDoubleNullable ||
                selectedField.FieldType is FTDouble || selectedField.FieldType is FTDecimalNullable ||
                selectedField.FieldType is FTDecimal)
            {
                object selectionValue = this.fieldsEditor.GetValue(selectedField.Name);
                // Branches group the field types by element type so that the matching IFTNum<T>
                // interface is used for Verify, Min and Max.
                if (selectedField.FieldType is FTInt || selectedField.FieldType is FTIntNullable)
                {
                    verify = ((IFTNum<int>)selectedField.FieldType).Verify((int)selectionValue);
                    min = ((IFTNum<int>)selectedField.FieldType).Min;
                    max = ((IFTNum<int>)selectedField.FieldType).Max;
                }
                else if (selectedField.FieldType is FTDoubleNullable || selectedField.FieldType is FTDouble)
                {
                    verify = ((IFTNum<double>)selectedField.FieldType).Verify((double)selectionValue);
                    min = ((IFTNum<double>)selectedField.FieldType).Min;
                    max = ((IFTNum<double>)selectedField.FieldType).Max;
                }
                else if (selectedField.FieldType is FTDecimal || selectedField.FieldType is FTDecimalNullable)
                {
                    verify = ((IFTNum<decimal>)selectedField.FieldType).Verify((decimal)selectionValue);
                    min = ((IFTNum<decimal>)selectedField.FieldType).Min;
                    max = ((IFTNum<decimal>)selectedField.FieldType).Max;
                }
                else if (selectedField.FieldType is FTFloat)
                {
                    verify = ((IFTNum<float>)selectedField.FieldType).Verify((float)selectionValue);
                    min = ((IFTNum<float>)selectedField.FieldType).Min;
                    max = ((IFTNum<float>)selectedField.FieldType).Max;
                }
            }

            minValue = min;
            maxValue = max;
            return verify;
        }

        /// <summary>
        /// A Condition becomes a plain top-level item, while a MultiFilter becomes the root item
        /// and is selected so the next Add or Sub-filter goes into it without a click.
        /// </summary>
        private void AddFVTreeViewItem(Filter filter)
        {
            if (filter is Condition)
            {                
                this.tvwConditions.Items.Add(new FVTreeViewItem(filter as Condition, this.Resources));
            }
            else
            {
                FVTreeViewItem item = new FVTreeViewItem(filter as MultiFilter, this.Resources);
                item.IsSelected = true;
                item.IsRoot = true;
                this.tvwConditions.Items.Add(item);
            }
        }

        /// <summary>
        /// Adds under the selected tree item; with nothing selected it throws an exception with no
        /// specific message, which btnAdd_Click and btnSubFilter_Click catch and show.
        /// </summary>
        private void AddFilter(Filter filter)
        {
            FVTreeViewItem item = (FVTreeViewItem)this.tvwConditions.SelectedItem;

            if (item == null)
            {
                throw new Exception();
            }

            item.AddFilter(filter);
        }

        /// <summary>
        /// Treats the first tree item as the root, which UserControl_Loaded or btnOpen_Click adds.
        /// </summary>
        public void ClearFilter()
        {
            FVTreeViewItem item = (FVTreeViewItem)this.tvwConditions.Items[0];
            item.Clear();
        }

        /// <summary>
        /// Reorders the selected item among its parent's children;
        /// tvwConditions_SelectedItemChanged disables Up and Down for the root and for an only
        /// child, so a parent is expected here.
        /// </summary>
        private void MoveFilter(bool isUp)
        {
            FVTreeViewItem item = (FVTreeViewItem)this.tvwConditions.SelectedItem;

            if (item == null)
            {
                Messages.ShowError(Window.GetWindow(this), "", this.Resources["multiFilterSelectItemError"].ToString());
                return;
            }

            FVTreeViewItem parentItem = item.ParentItem;
            if (isUp)
            {
                parentItem.UpFilter(item);
            }
            else
            {
                parentItem.DownFilter(item);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                // Merges this control's resources into the options panel so it resolves the same
                // resource keys.
                this.fvFilterOptions.Resources.MergedDictionaries.Add(this.Resources);

                if (_entityType != null)
                {
                    // Sets the editor up for filter input: no binding, nulls allowed and no
                    // element being edited.
                    this.fieldsEditor.AllowBinding = false;
                    this.fieldsEditor.AllowNull = true;
                    this.fieldsEditor.EntityType = _entityType;
                    this.fieldsEditor.Element = null;
                    this.fieldsEditor.ViewName = this.ViewName;

                    this.fvFilterOptions.EntityType = _entityType;
                    this.fvFilterOptions.ViewName = this.ViewName;
                }

                // Shows a filter supplied before load as the tree root and mirrors its IsNot flag
                // in chkIsNot.
                if (_filter != null)
                {
                    this.AddFVTreeViewItem(_filter);
                    this.tvwConditions.Items.Refresh();
                    this.chkIsNot.IsChecked = _filter.IsNot;
                }
            }

            _isCreated = true;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The options panel returns null when it cannot build a condition, which is turned
                // into the localized multiFilterConditionError message.
                Condition cond = fvFilterOptions.GetCondition();

                if (cond == null)
                {
                    throw new Exception(this.Resources["multiFilterConditionError"].ToString());                    
                }

                AddFilter(cond);
            }
            catch (Exception ex)
            {
                Messages.ShowError(Window.GetWindow(this), Window.GetWindow(this).Title, ex.Message);
            }            
        }

        private void btnSubFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty MultiFilter under the selected item starts a new AND/OR sub-group.
                AddFilter(new MultiFilter());
            }
            catch (Exception ex)
            {
                Messages.ShowError(Window.GetWindow(this), Window.GetWindow(this).Title, ex.Message);
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            FVTreeViewItem treeItem = (FVTreeViewItem)this.tvwConditions.SelectedItem;
            if (treeItem == null)
            {
                Messages.ShowError(Window.GetWindow(this), "", this.Resources["multiFilterSelectItemError"].ToString());
                return;
            }

            // The root stands for the whole filter, so it is never removed.
            if (treeItem.IsRoot)
            {
                Messages.ShowError(Window.GetWindow(this), "", this.Resources["multiFilterRemoveRootError"].ToString());
                return;
            }

            FVTreeViewItem parentItem = treeItem.ParentItem;
            parentItem.RemoveFilter(treeItem);
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            this.MoveFilter(true);
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            this.MoveFilter(false);
        }

        /// <summary>
        /// Replaces _filter with the loaded filter and rebuilds the tree with it as the only root;
        /// load errors are reported against Owner.
        /// </summary>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog f = new OpenFileDialog();
                f.Filter = "Gist Filter (*.gfx)|*.gfx";
                // ShowDialog returns a nullable bool that is false when the user cancels, so
                // nothing is loaded then.
                if (f.ShowDialog().Value)
                {
                    MultiFilter filter = Utils.OpenFilter(f.FileName, this.EntityType, this.Resources);
                    _filter = filter;
                    this.tvwConditions.Items.Clear();
                    this.AddFVTreeViewItem(_filter);
                }
            }
            catch (Exception ex)
            {
                Messages.ShowError(this.Owner, this.Owner.Title, ex.Message);
            }            
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saves _filter as it stands, without the rebuild the Filter getter performs on
                // the first tab.
                SaveFileDialog f = new SaveFileDialog();
                f.Filter = "Gist Filter (*.gfx)|*.gfx";
                if (f.ShowDialog().Value)
                {
                    Utils.SaveFilter(_filter, f.FileName, this.Resources);
                }
            }
            catch (Exception ex)
            {
                Messages.ShowError(Window.GetWindow(this), Window.GetWindow(this).Title, ex.Message);
            }
        }

        /// <summary>
        /// Sets the selected item's combine mode to OR.
        /// </summary>
        private void rbtnOr_Checked(object sender, RoutedEventArgs e)
        {
            FVTreeViewItem item = (FVTreeViewItem)this.tvwConditions.SelectedItem;
            if (item == null)
            {
                Messages.ShowError(Window.GetWindow(this), "", this.Resources["multiFilterSelectItemError"].ToString());
                return;
            }

            item.IsOr = rbtnOr.IsChecked.Value;
        }

        private void rbtnAnd_Checked(object sender, RoutedEventArgs e)
        {
            // Returns early while the entity type or filter is still unset, so no item is looked
            // up before the control is set up.
            if (_entityType == null || _filter == null)
            {
                return;
            }

            FVTreeViewItem item = (FVTreeViewItem)this.tvwConditions.SelectedItem;
            if (item == null)
            {
                Messages.ShowError(Window.GetWindow(this), "", (string)this.Resources["multiFilterSelectItemError"]);
                return;
            }
            // Checking AND means the item is not OR.
            item.IsOr = !rbtnAnd.IsChecked.Value;
        }

        /// <summary>
        /// Negates the selected item's filter when the box is checked.
        /// </summary>
        private void chkIsNot_Checked(object sender, RoutedEventArgs e)
        {
            FVTreeViewItem item = (FVTreeViewItem)this.tvwConditions.SelectedItem;
            
            if (item == null)
            {
                Messages.ShowError(Window.GetWindow(this), "", this.Resources["multiFilterSelectItemError"].ToString());
                return;
            }

            item.IsNot = chkIsNot.IsChecked.Value;
        }

        /// <summary>
        /// Enables the move and remove buttons and syncs the AND/OR radios and NOT box with the
        /// newly selected item.
        /// </summary>
        private void tvwConditions_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            FVTreeViewItem item = (FVTreeViewItem)this.tvwConditions.SelectedItem;

            if (item == null)
            {
                return;
            }

            // Fewer than two siblings leaves nothing to swap with, e.g. a group with a single
            // child disables Up and Down for that child.
            if (item.IsRoot || item.ParentItem.Items.Count < 2)
            {
                this.btnUp.IsEnabled = false;
                this.btnDown.IsEnabled = false;

                if (item.IsRoot)
                {
                    this.btnRemove.IsEnabled = false;
                }
                else
                {
                    this.btnRemove.IsEnabled = true;
                }
            }
            else
            {
                this.btnRemove.IsEnabled = true;
                this.btnUp.IsEnabled = true;
                this.btnDown.IsEnabled = true;
            }

            if (item.Filter is Condition)
            {
                // Checking rbtnAnd raises rbtnAnd_Checked, which sets IsOr to false on the
                // selected condition; the radios are then disabled because AND/OR applies only to
                // groups.
                rbtnAnd.IsChecked = true;
                rbtnAnd.IsEnabled = false;
                rbtnOr.IsEnabled = false;
                chkIsNot.IsChecked = item.IsNot;
            }
            else if (item.Filter is MultiFilter)
            {
                rbtnAnd.IsEnabled = true;
                rbtnOr.IsEnabled = true;
                // Setting these raises the Checked handlers, which write the same AND/OR value
                // back to the selected item.
                rbtnAnd.IsChecked = !item.IsOr;
                rbtnOr.IsChecked = item.IsOr;
                chkIsNot.IsChecked = item.IsNot;
            }            
        }

        /// <summary>
        /// Double-clicking a condition loads it into the options panel for editing.
        /// </summary>
        private void tvwConditions_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FVTreeViewItem item = (FVTreeViewItem)this.tvwConditions.SelectedItem;
            if (item != null && item.IsConditionItem)
            {
                fvFilterOptions.SetCondition((Condition)item.Filter);
            }
        }
    }
}
