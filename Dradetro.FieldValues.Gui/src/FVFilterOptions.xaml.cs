/*
 * Builds one filter Condition for an entity type's view by letting the user pick a field, an
 * operator, and then either a literal value or another field of the same type to compare against.
 * UserControl_Loaded fills the field list once, and choosing a field loads that type's operators
 * and rebuilds both the value editor and the list of comparable fields. The two radio buttons
 * switch between value mode and field mode. GetCondition reads the controls back, checks them and
 * raises localized exceptions, while SetCondition puts an existing Condition back into the
 * controls. Every lookup turns the selected label into a Field through the same label dictionary
 * built from EntityType and ViewName.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Dradetro.FieldValues.Base;
using Dradetro.WPF.UI.Converters;
using System;
using System.Windows;
using Dradetro.WPF.UI.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Condition = Dradetro.FieldValues.Base.Condition;

namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// Interaction logic for FVFilterOptions.xaml
    /// </summary>
    public partial class FVFilterOptions : UserControl
    {
        /// <summary>
        /// Must be set before the control loads, or UserControl_Loaded leaves the field list empty.
        /// </summary>
        private EntityType _entityType;
        /// <summary>
        /// Value editor for the selected field's type; it is replaced by a new instance each time
        /// the field selection changes.
        /// </summary>
        private FTControl _ftControl;
        /// <summary>
        /// Keeps UserControl_Loaded from filling the lists again when Loaded fires more than once.
        /// </summary>
        private bool _isCreated;

        public FVFilterOptions()
        {
            InitializeComponent();
            _isCreated = false;
            // Every Utils.GetViewFields call here uses this view name, so callers set it before
            // the control loads if they need another view.
            this.ViewName = "default";
        }

        public EntityType EntityType
        {
            get
            {
                return _entityType;
            }
            set
            {
                _entityType = value;
            }
        }

        public string ViewName
        {
            get;
            set;
        }

        /// <summary>
        /// Checks the controls in order (field, operator, then the compared field in field mode)
        /// and throws an Exception with a localized message at the first gap. It then builds the
        /// Condition in one of four ways depending on the mode and the field type.
        /// </summary>
        public Condition GetCondition()
        {
            if (cbbField.SelectedIndex == -1)
            {
                throw new Exception(this.Resources["fieldError"].ToString());
            }

            if (cbbCondition.SelectedIndex == -1)
            {
                throw new Exception(this.Resources["conditionError"].ToString());
            }

            if (rbtnField.IsChecked.Value && cbbValueIsField.SelectedIndex == -1)
            {
                throw new Exception(this.Resources["valueIsFieldError"].ToString());
            }

            // get label
            Field field;
            // The selected label is the key of the label-to-Field dictionary, which is the same
            // dictionary that filled cbbField.
            Application.Current.Resources.GetLabels(Utils.GetViewFields(this.EntityType, this.ViewName).Values).TryGetValue((string)cbbField.SelectedValue, out field);
            var conditionOperator = (ConditionOperator)cbbCondition.SelectedValue;
            var binding = field.Binding;
            var labelValue = (string)cbbField.SelectedValue;

            if (field.FieldType.IsReference == true)
            {
                binding = field.Binding;
            }

            Condition condition = null;

            // In value mode, time and bool values also get a display text for the Condition; for
            // example, a true bool stores the localized "trueValue" text next to the raw value.
            if (!rbtnField.IsChecked.Value && (field.FieldType is FTIntTime || field.FieldType is FTBool))
            {
                string Value = string.Empty;

                if (field.FieldType is FTIntTime)
                {
                    IntTimeConverter it = new IntTimeConverter();
                    // The raw editor value is formatted with the same converter parameter the
                    // editor uses, so the text matches what the user saw.
                    Value = (string)it.Convert(this.GetValue(), typeof(int), _ftControl.ConverterParameter, null);
                }

                if (field.FieldType is FTBool)
                {
                    if ((bool)this.GetValue())
                        Value = this.Resources["trueValue"].ToString();
                    else
                        Value = this.Resources["falseValue"].ToString();
                }

                condition = new Condition(binding, labelValue, conditionOperator, this.GetValue(), Value);

            }
            else if (!rbtnField.IsChecked.Value && (field.FieldType is FTInt || field.FieldType is FTFloat || field.FieldType is FTIntNullable || field.FieldType is FTDoubleNullable || field.FieldType is FTDouble || field.FieldType is FTDecimalNullable || field.FieldType is FTDecimal))
            {
                var value = this.GetValue();
                object min = null, max = null;

                //FT Class Use for Verify
                var verify = false;
                if (field.FieldType is FTInt || field.FieldType is FTIntNullable)
                {
                    // The unboxing casts need the editor to return exactly the matching boxed
                    // type, such as an int for FTInt.
                    verify = ((IFTNum<int>)field.FieldType).Verify((int)value);
                    min = ((IFTNum<int>)field.FieldType).Min;
                    max = ((IFTNum<int>)field.FieldType).Max;
                }
                else if (field.FieldType is FTDoubleNullable || field.FieldType is FTDouble)
                {
                    verify = ((IFTNum<double>)field.FieldType).Verify((double)value);
                    min = ((IFTNum<double>)field.FieldType).Min;
                    max = ((IFTNum<double>)field.FieldType).Max;
                }
                else if (field.FieldType is FTDecimal || field.FieldType is FTDecimalNullable)
                {
                    verify = ((IFTNum<decimal>)field.FieldType).Verify((decimal)value);
                    min = ((IFTNum<decimal>)field.FieldType).Min;
                    max = ((IFTNum<decimal>)field.FieldType).Max;
                }
                else if (field.FieldType is FTFloat)
                {
                    verify = ((IFTNum<float>)field.FieldType).Verify((float)value);
                    min = ((IFTNum<float>)field.FieldType).Min;
                    max = ((IFTNum<float>)field.FieldType).Max;
                }

                // If Verify fails, the message names the field label and its Min and Max bounds.
                // When either bound is null, an Exception without a message is thrown instead.
                if (!verify)
                {
                    if (min != null && max != null)
                    {
                        var msg = string.Format(this.Resources["filterLimitError"].ToString(), new string[] { Application.Current.Resources[field.LabelKey].ToString(), min.ToString(), max.ToString() });
                        throw new Exception(msg);
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else
                {
                    condition = new Condition(binding, labelValue, conditionOperator, value);
                }
            }
            else
            {
                if (rbtnField.IsChecked.Value == false && !field.FieldType.IsEnum)
                {
                    condition = new Condition(binding, labelValue, conditionOperator, this.GetValue());
                }
                else if (rbtnField.IsChecked.Value == false && field.FieldType.IsEnum)
                {
                    string Value = string.Empty;
                    var enumType = (IEnum)field.FieldType;
                    // The editor value is shifted by one before it is compared with the enum
                    // items' Value, so an editor value of 0 matches the item whose Value is 1. The
                    // Condition stores this shifted number.
                    int idx = ((int)this.GetValue()) + 1;
                    // get the correct enum item
                    foreach (IEnumItem item in enumType.EnumItems)
                    {
                        // If no item matches, the display text stays empty. If several items
                        // match, the last one wins.
                        if (item.Value == idx)
                        {
                            Value = Application.Current.Resources[item.LabelKey].ToString();
                        }
                    }

                    condition = new Condition(binding, labelValue, conditionOperator, idx, Value);
                }
                else
                {
                    // Field mode: the value is the other field's Binding, and the display text is
                    // that field's label.
                    condition = new Condition(binding, labelValue, conditionOperator, this.GetValue(), cbbValueIsField.SelectedValue.ToString());
                }
            }

            // Set after construction because none of the constructor calls above take this flag.
            condition.ValueIsField = rbtnField.IsChecked.Value;
            return condition;
        }

        /// <summary>
        /// In field mode this returns the Binding of the field chosen in cbbValueIsField. In value
        /// mode it returns the editor value if that value was changed or is not null. In any other
        /// case it throws the localized "valueError".
        /// </summary>
        private object GetValue()
        {
            if (rbtnField.IsChecked.Value)
            {
                // get value of Field.Binding
                Field field;
                Application.Current.Resources.GetLabels(Utils.GetViewFields(this.EntityType, this.ViewName).Values).TryGetValue((string)cbbValueIsField.SelectedValue, out field);
                return field.Binding;
            }
            else if (rbtnValue.IsChecked.Value)
            {
                if (_ftControl.IsChanged || _ftControl.GetControlValue() != null)
                    return _ftControl.GetControlValue();
            }

            throw new Exception(this.Resources["valueError"].ToString());
        }

        /// <summary>
        /// Rebuilds the value side for the field selected in cbbField. It swaps in a new editor at
        /// row 0, column 1 of gridValue and lists the other fields whose type name matches.
        /// </summary>
        private void CreateValueOptions()
        {
            Field field = null;
            Application.Current.Resources.GetLabels(Utils.GetViewFields(this.EntityType, this.ViewName).Values).TryGetValue((string)cbbField.SelectedValue, out field);

            gridValue.Children.Remove(_ftControl);
            _ftControl = new FTControl();
            // The editor is only an input for the filter, so validation, binding and null values
            // are turned off.
            _ftControl.IsNotToValidate = true;
            _ftControl.Height = 25;
            _ftControl.Element = null;
            _ftControl.AllowBinding = false;
            _ftControl.AllowNull = false;
            _ftControl.Field = field;
            _ftControl.IsReadOnly = false;
            gridValue.Children.Add(_ftControl);
            Grid.SetRow(_ftControl, 0);
            Grid.SetColumn(_ftControl, 1);

            // Logic to Create ComboBox to show possible fields
            cbbValueIsField.Items.Clear();
            var fields = Utils.GetViewFields(this.EntityType, this.ViewName);
            foreach (Field f in fields.Values)
            {
                // Only other fields with the same FieldType.Name are offered, so a field is never
                // compared with itself or with a field of another type.
                if (f.Name != field.Name && f.FieldType.Name == field.FieldType.Name)
                {
                    cbbValueIsField.Items.Add(Application.Current.Resources.GetLabel(f));
                }
            }

            rbtnValue.IsEnabled = true;
            // Value mode is checked before any disabling. That way, when no comparable field
            // exists, the radios are locked while value mode stays selected, which GetValue relies
            // on.
            rbtnValue.IsChecked = true;
            if (cbbValueIsField.Items.Count == 0)
            {
                cbbValueIsField.IsEnabled = false;
                rbtnField.IsEnabled = false;
                rbtnValue.IsEnabled = false;
            }
            else
            {
                rbtnField.IsEnabled = true;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_entityType != null && !_isCreated)
            {
                // The field list holds the label strings, and those labels are the keys that every
                // later lookup uses.
                cbbField.ItemsSource = Application.Current.Resources.GetLabels(Utils.GetViewFields(this.EntityType, this.ViewName).Values).Keys;
                // The dependent controls stay disabled until a field is chosen;
                // cbbField_SelectionChanged and CreateValueOptions enable them again.
                cbbCondition.IsEnabled = false;
                rbtnField.IsEnabled = false;
                rbtnValue.IsEnabled = false;
                cbbValueIsField.IsEnabled = false;
                _isCreated = true;
                cbbField.SelectedIndex = -1;
            }
        }

        private void cbbField_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cbb = (ComboBox)sender;

            // get label
            Field field = null;
            // Uses the sender's selection, which is the new field, to pick the operator set by its
            // FieldType.Name.
            Application.Current.Resources.GetLabels(Utils.GetViewFields(this.EntityType, this.ViewName).Values).TryGetValue((string)cbb.SelectedValue, out field);

            cbbCondition.IsEnabled = true;
            cbbCondition.DisplayMemberPath = "Label";
            cbbCondition.ItemsSource = FilterManager.GetConditionOperators(field.FieldType.Name, this.Resources);
            // Runs after the operators are loaded, so a new field selection resets both the
            // operator list and the value editor.
            CreateValueOptions();
        }

        private void cbbCondition_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Switching to value mode also clears the compared-field selection so that it cannot leak
        /// into the Condition.
        /// </summary>
        private void rbtnValue_Checked(object sender, RoutedEventArgs e)
        {
            _ftControl.IsEnabled = true;
            cbbValueIsField.IsEnabled = false;
            cbbValueIsField.SelectedIndex = -1;
        }

        private void rbtnField_Checked(object sender, RoutedEventArgs e)
        {
            cbbValueIsField.IsEnabled = true;
            _ftControl.IsEnabled = false;
        }

        /// <summary>
        /// Depends on cbbField already holding the labels from UserControl_Loaded. The field is
        /// selected first because its SelectionChanged handler reloads the operators and replaces
        /// _ftControl, and only then can the operator and value be set.
        /// </summary>
        internal void SetCondition(Condition filter)
        {
            cbbField.SelectedItem = filter.LabelValue;
            // Operators are matched by their text against filter.Operator.Label, and the first
            // match is taken.
            foreach (var item in cbbCondition.Items)
            {
                if (item.ToString() == filter.Operator.Label)
                {
                    cbbCondition.SelectedItem = item;
                    break;
                }
            }

            if (filter.ValueIsField)
            {
                // The radio is checked before the selection is made. Checking rbtnValue would
                // clear cbbValueIsField, but checking rbtnField leaves it alone.
                rbtnField.IsChecked = true;
                cbbValueIsField.SelectedItem = filter.FormatedValue;
            }
            else
            {
                rbtnValue.IsChecked = true;
                // The stored value goes back into the new editor as a string.
                _ftControl.SetStringValue(filter.Value.ToString());
            }
        }
    }
}
