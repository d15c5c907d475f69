/*
 * Hosts one editor for one field of an IFieldValues element inside gridMain. The editor is a text
 * box, masked time box, date picker, check box, combo box or color button, picked from the field
 * type's enum and reference flags and its type name. In bound mode (_allowBinding true) the
 * editor's main property is bound to the element along the field's path. With the default Explicit
 * trigger, edits reach the element only when UpdateExplicitElement pushes them; otherwise the
 * editor is bound OneTime to a new default FT* object and acts as a filter input read through
 * GetControlValue. FTControl_Loaded builds the editor once through CreateControl, and later
 * changes to Element, or to the converter and binding settings once a binding exists, rebuild it.
 * Most create methods store _binding and a start value in _initialValue before assigning
 * ControlChild, and IsChanged compares GetControlValue against that start value.
 */
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Gui.Converters;
using Dradetro.FieldValues.Gui.Properties;
using Dradetro.WPF.UI;
using Dradetro.WPF.UI.Controls;
using Dradetro.WPF.UI.Converters;
using Dradetro.WPF.UI.ValidationRules;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using ColorConverter = Dradetro.WPF.UI.Converters.ColorConverter;
using ColorDialog = System.Windows.Forms.ColorDialog;
using Control = System.Windows.Controls.Control;
using DatePicker = Microsoft.Windows.Controls.DatePicker;
using Window = System.Windows.Window;
using System.Windows.Markup;

namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// FTControl.</summary>
    /// <seealso cref="System.Windows.Controls.UserControl"/>
    public partial class FTControl : UserControl
    {
        #region Fields

        /// <summary>
        /// The one hosted editor, put into gridMain through ControlChild; while it is null,
        /// HasError is false, ValidationErrors is null and GetControlValue returns null.
        /// </summary>
        private Control _controlChild;
        private IField _field;
        private IFieldValues _element;
        private bool _isReadOnly;
        /// <summary>
        /// Selects the field type manager together with the field, and is shown in parentheses
        /// beside time and masked boxes; GetBinding fills it from the manager while it is still
        /// null, so later labels and IntTimeConverter calls use the manager's parameter.
        /// </summary>
        private object _converterParameter;
        private IValueConverter _converter;
        private BindingMode _bindingMode;
        private UpdateSourceTrigger _updateSourceTrigger;
        /// <summary>
        /// True selects bound mode, where editors bind to _element; false selects filter mode with
        /// throwaway sources. IsForFilter also counts _allowNull as filter mode.
        /// </summary>
        private bool _allowBinding;
        private bool _allowNull;
        /// <summary>
        /// Has two roles: before the editor exists, SetStringValue parks a preset here that
        /// filter-mode create methods copy into the editor; after creation it holds the start value
        /// that IsChanged compares with GetControlValue.
        /// </summary>
        private object _initialValue;
        /// <summary>
        /// Set by FTControl_Loaded so the editor is built once; the Element setter rebuilds only
        /// after it is set, since before that the Loaded handler does the first build.
        /// </summary>
        private bool _isCreated;
        /// <summary>
        /// Optional property path; when empty, the reference combo's display path and the check
        /// box's binding path come from the field's Binding instead.
        /// </summary>
        private string _bindingValue;
        /// <summary>
        /// Last binding made for the editor's main property; a non-null value means an editor was
        /// built, which the converter and binding setters test before rebuilding.
        /// </summary>
        private Binding _binding;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FTControl"/> class.</summary>
        public FTControl()
        {
            this.InitializeComponent();
            this._isReadOnly = false;
            // With Explicit, two-way bindings do not write to the element by themselves;
            // UpdateExplicitElement has to call UpdateSource for a bound edit to be stored.
            this._updateSourceTrigger = UpdateSourceTrigger.Explicit;
            this._bindingMode = BindingMode.TwoWay;
            this._allowBinding = true;
            this._allowNull = false;
            this._isCreated = false;
            this._bindingValue = string.Empty;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the foreground color for label.</summary>
        /// <value>The label foreground.</value>
        public SolidColorBrush LabelForeground { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow null].</summary>
        /// <value><c>true</c> if [allow null]; otherwise, <c>false</c>.</value>
        public bool AllowNull
        {
            get { return this._allowNull; }
            set { this._allowNull = value; }
        }

        /// <summary>
        /// Gets or sets the binding value.</summary>
        /// <value>The binding value.</value>
        public string BindingValue
        {
            get { return this._bindingValue; }
            set { this._bindingValue = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [allow binding].</summary>
        /// <value><c>true</c> if [allow binding]; otherwise, <c>false</c>.</value>
        public bool AllowBinding
        {
            get { return this._allowBinding; }
            set { this._allowBinding = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is changed.</summary>
        /// <value><c>true</c> if this instance is changed; otherwise, <c>false</c>.</value>
        public bool IsChanged
        {
            get
            {
                // Reading the current value can throw for a bound float text box, because that
                // branch of GetControlValue uses float.Parse.
                var value = this.GetControlValue();

                // The tests run in order and the first match decides. A bound int with empty text
                // has a null start and GetControlValue gives "", so the empty-string test reports
                // unchanged. A filter double starts at "" and typing 2.5 gives 2.5, which differs
                // and reports changed. A null start with a string field reports changed for any
                // non-null value.
                if (this._initialValue == null && value == null)
                {
                    return false;
                }
                else if (this._initialValue == null && this._field.FieldType.Name == "string")
                {
                    return true;
                }
                else if (this._initialValue == null && value.Equals(string.Empty))
                {
                    return false;
                }
                else if (this._initialValue == null)
                {
                    return true;
                }
                else if (!this._initialValue.Equals(value))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the field.</summary>
        /// <value>The field.</value>
        public IField Field
        {
            get { return this._field; }
            set { this._field = value; }
        }

        /// <summary>
        /// Gets or sets the element.</summary>
        /// <value>The element.</value>
        public IFieldValues Element
        {
            get { return this._element; }
            set
            {
                this._element = value;

                // Before FTControl_Loaded has run, the value is only stored and the Loaded handler
                // builds the editor; afterwards a new element rebuilds the editor so its bindings
                // point at the new source.
                if (this._isCreated)
                {
                    this.CreateControl();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is read only.</summary>
        /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
        public bool IsReadOnly
        {
            get { return this._isReadOnly; }
            set
            {
                this._isReadOnly = value;
                // UpdateControlChild does nothing while no editor exists; the create methods read
                // _isReadOnly when they build, so a value set before loading still takes effect.
                this.UpdateControlChild();
            }
        }

        /// <summary>
        /// Gets or sets the control child.</summary>
        /// <value>The control child.</value>
        internal Control ControlChild
        {
            get { return this._controlChild; }
            set
            {
                // The old editor is removed only when a different control replaces it; then the
                // new one is added to gridMain.
                if (this.gridMain.Children.Contains(this._controlChild) && this._controlChild != value)
                {
                    this.gridMain.Children.Remove(this._controlChild);
                }

                this._controlChild = value;

                this.gridMain.Children.Add(this._controlChild);

                // Time boxes get a fixed-width label to their right showing the converter
                // parameter in parentheses; a parameter of hh:mm reads (hh:mm), and a null
                // parameter gives ().
                if (this._controlChild is TimeTextBox)
                {
                    var lbl = new Label
                    {
                        Content = string.Format("({0})", this._converterParameter),
                        Width = 160,
                        Margin = new Thickness(45, 0, 0, 0)
                    };

                    // The ResourceDictionary indexer yields null for a missing key, so the brush
                    // is applied only when the application defines LabelForegroundBrush; the cast
                    // throws if that key holds some other type.
                    var b = (SolidColorBrush)System.Windows.Application.Current.Resources["LabelForegroundBrush"];
                    if (b != null)
                    {
                        lbl.Foreground = b;
                    }

                    this.gridMain.Children.Add(lbl);
                }

                // Masked boxes get the same parenthesised label, starting from LabelForeground and
                // switched to the application brush when that resource exists.
                if (this._controlChild is MaskedTextBox)
                {
                    var lbl = new Label
                    {
                        Content = string.Format("({0})", this._converterParameter),
                        Foreground = this.LabelForeground,
                        Margin = new Thickness(45, 0, 0, 0)
                    };

                    var b = (SolidColorBrush)System.Windows.Application.Current.Resources["LabelForegroundBrush"];
                    if (b != null)
                    {
                        lbl.Foreground = b;
                    }

                    this.gridMain.Children.Add(lbl);
                }
            }
        }

        /// <summary>
        /// Gets or sets the converter parameter.</summary>
        /// <value>The converter parameter.</value>
        public object ConverterParameter
        {
            get { return this._converterParameter; }
            set
            {
                this._converterParameter = value;

                // Before any binding exists, the value is only kept for the first build; once
                // built, the editor is rebuilt so GetFieldTypeManager is asked again with the new
                // parameter.
                if (this._binding != null)
                {
                    this.CreateControl();
                }
            }
        }

        /// <summary>
        /// Gets or sets the converter.</summary>
        /// <value>The converter.</value>
        public IValueConverter Converter
        {
            get { return this._converter; }
            set
            {
                this._converter = value;

                if (this._binding != null)
                {
                    this.CreateControl();
                }
            }
        }

        /// <summary>
        /// Gets or sets the binding mode.</summary>
        /// <value>The binding mode.</value>
        public BindingMode BindingMode
        {
            get { return this._bindingMode; }
            set
            {
                this._bindingMode = value;

                if (this._binding != null)
                {
                    this.CreateControl();
                }
            }
        }

        /// <summary>
        /// Gets or sets the update source trigger.</summary>
        /// <value>The update source trigger.</value>
        public UpdateSourceTrigger UpdateSourceTrigger
        {
            get { return this._updateSourceTrigger; }
            set
            {
                this._updateSourceTrigger = value;

                if (this._binding != null)
                {
                    this.CreateControl();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has error.</summary>
        /// <value><c>true</c> if this instance has error; otherwise, <c>false</c>.</value>
        public bool HasError
        {
            get
            {
                // Reads the attached Validation.HasError of the editor, which WPF sets when a
                // validation rule on one of its bindings fails; with no editor there is nothing to
                // report.
                if (this._controlChild == null)
                {
                    return false;
                }

                return Validation.GetHasError(this._controlChild);
            }
        }

        /// <summary>
        /// Gets the validation errors.</summary>
        /// <value>The validation errors.</value>
        public ReadOnlyObservableCollection<ValidationError> ValidationErrors
        {
            get
            {
                if (this._controlChild == null)
                {
                    return null;
                }

                // Each non-empty error content is tried as a resource key. When FindResource finds
                // it, the content is replaced by the resource value; the exception for a missing
                // key is swallowed, so the content stays as it was. The collection returned is
                // WPF's live error list, edited in place.
                var errors = Validation.GetErrors(this._controlChild);

                for (var index = 0; index < errors.Count; index++)
                {
                    var error = errors[index];

                    if (!string.IsNullOrEmpty(error.ErrorContent.ToString()))
                    {
                        try
                        {
                            error.ErrorContent = this.FindResource(error.ErrorContent);
                        }
                        catch
                        {
                        }
                    }
                }

                return errors;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is not to validate.</summary>
        /// <value>
        /// <c>true</c> if this instance is not to validate; otherwise, <c>false</c>.</value>
        public bool IsNotToValidate { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Sets the string value.</summary>
        /// <param name="value">The value.</param>
        /// <exception cref="System.NotImplementedException"></exception>
        public void SetStringValue(string value)
        {
            // Before creation the string is parked as the preset that filter-mode create methods
            // show. After creation it goes straight into a text box's Text or a combo box's
            // SelectedValue, and a bound editor with the Explicit trigger passes it to the element
            // only after UpdateExplicitElement.
            if (this._controlChild != null)
            {
                if (this._controlChild is TextBox)
                {
                    ((TextBox)this._controlChild).Text = value;
                }
                else if (this._controlChild is ComboBox)
                {
                    ((ComboBox)this._controlChild).SelectedValue = value;
                }
                else
                {
                    // Check boxes, date pickers and color buttons have no string setter and throw
                    // here.
                    throw new NotImplementedException();
                }
            }
            else
            {
                this._initialValue = value;
            }
        }

        /// <summary>
        /// Sets the child focused.</summary>
        internal void SetChildFocused()
        {
            // Called after the color dialog closes so focus goes back to the editor; Focus takes
            // effect only on a focusable, visible control.
            if (this._controlChild != null)
            {
                this._controlChild.Focus();
            }
        }

        /// <summary>
        /// Creates the control.</summary>
        private void CreateControl()
        {
            // Enum types are tested first, then reference types, then value types by name. A name
            // that matches no case builds nothing and leaves ControlChild null, so the control
            // shows no editor and GetControlValue returns null.
            if (this._field.FieldType.IsEnum)
            {
                this.CreateComboBoxEnum();
            }
            else if (this._field.FieldType.IsReference)
            {
                switch (this._field.FieldType.Name)
                {
                    // A collection or list reference has no editor and throws
                    // NotImplementedException when the control loads.
                    case "collection":
                        throw new NotImplementedException();
                    case "list":
                        throw new NotImplementedException();
                    case "reference":
                        // A bound reference edits the element through a combo box of picker
                        // results; in filter mode it is a plain text box bound to an FTString.
                        if (this._allowBinding)
                        {
                            this.CreateComboBoxReference();
                        }
                        else
                        {
                            this.CreateTextBox();
                        }

                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (this._field.FieldType.Name)
                {
                    // Every numeric name builds a plain text box; CreateTextBox then picks input
                    // filters and start values by the same name.
                    case "int":
                    case "int?":
                        this.CreateTextBox();
                        break;

                    case "double":
                    case "double?":
                        this.CreateTextBox();
                        break;
                    case "decimal":
                    case "decimal?":
                        this.CreateTextBox();
                        break;
                    case "float":
                        this.CreateTextBox();
                        break;
                    // intTime uses a masked box instead of free text.
                    case "intTime":
                        this.CreateTimeTextBox();
                        break;
                    case "dateTime":
                        this.CreateDatePicker();
                        break;
                    case "string":
                        this.CreateTextBox();
                        break;
                    case "color":
                        this.CreateColorButton();
                        break;
                    case "solidColorBrush":
                        this.CreateBrushButton();
                        break;
                    case "date":
                        this.CreateDatePicker();
                        break;
                    case "bool":
                        // A bound bool is a check box, three-state when null is allowed. In filter
                        // mode it is a combo box, so a third, empty "any" choice is possible.
                        if (this._allowBinding)
                        {
                            this.CreateCheckBox();
                        }
                        else
                        {
                            this.CreateBoolComboBox();
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Updates the references.</summary>
        /// <exception cref="System.NotSupportedException"></exception>
        public void UpdateReferences()
        {
            // The hosted editor must be the reference combo built by CreateComboBoxReference,
            // since it is cast to ComboBox; each call fetches the items from the picker again and
            // replaces the old ItemsSource.
            if (!this._field.FieldType.IsReference)
            {
                throw new NotSupportedException();
            }
            else
            {
                // A field that does not allow null gets a sorted list. A nullable field gets an
                // EmptyItem first and keeps the order the picker returned, unsorted.
                // When GetReferenceElements returns null, a nullable list holds only the EmptyItem.
                if (!this._field.AllowNull)
                {
                    ((ComboBox)this._controlChild).ItemsSource = this.GetReferenceElements();

                    Utils.SortElements(((ComboBox)this._controlChild).ItemsSource, ((ComboBox)this._controlChild).DisplayMemberPath);
                }
                else
                {
                    var list = new List<object> { new EmptyItem { Name = string.Empty } };

                    // The foreach casts each picked element to IFieldValues, so a picker result
                    // holding any other type throws InvalidCastException.
                    foreach (IFieldValues item in this.GetReferenceElements() ?? new object[0])
                    {
                        list.Add(item);
                    }

                    ((ComboBox)this._controlChild).ItemsSource = list;
                }
            }
        }

        /// <summary>
        /// Updates the control child.</summary>
        private void UpdateControlChild()
        {
            // Applies _isReadOnly to an editor that is already built; nothing is rebuilt, only
            // read-only and enabled flags change.
            if (this._controlChild == null)
            {
                return;
            }

            // The checks are separate ifs, not else-if, so an editor whose type matches several of
            // them receives every matching setting.
            if (this._controlChild is Button)
            {
                ((Button)this._controlChild).IsEnabled = !this._isReadOnly;
            }

            if (this._controlChild is TimeTextBox)
            {
                ((TimeTextBox)this._controlChild).IsReadOnly = this._isReadOnly;
            }

            if (this._controlChild is ComboBox)
            {
                ((ComboBox)this._controlChild).IsEnabled = !this._isReadOnly;
                // Re-enabling a reference combo reloads its items, so the list shows what the
                // picker returns now, not what it returned at creation.
                if (((ComboBox)this._controlChild).IsEnabled && this._field.FieldType.IsReference)
                {
                    this.UpdateReferences();
                }
            }

            // A read-only text box is also disabled, so it cannot take focus.
            if (this._controlChild is TextBox)
            {
                ((TextBox)this._controlChild).IsReadOnly = this._isReadOnly;
                ((TextBox)this._controlChild).IsEnabled = !this._isReadOnly;
            }

            if (this._controlChild is MaskedTextBox)
            {
                ((MaskedTextBox)this._controlChild).IsReadOnly = this._isReadOnly;
                ((MaskedTextBox)this._controlChild).IsEnabled = !this._isReadOnly;
            }

            if (this._controlChild is CheckBox)
            {
                ((CheckBox)this._controlChild).IsEnabled = !this._isReadOnly;
            }

            if (this._controlChild is DatePicker)
            {
                ((DatePicker)this._controlChild).IsEnabled = !this._isReadOnly;
            }
        }

        /// <summary>
        /// Determines whether this instance is for filter.</summary>
        /// <returns>
        /// <c>true</c> if this instance is for filter; otherwise, <c>false</c>.</returns>
        private bool IsForFilter()
        {
            // Only binding allowed with null not allowed counts as bound editing. AllowNull true
            // with AllowBinding true is still treated as a filter, so CreateTextBox seeds such a
            // box from the preset instead of parsing the bound text.
            return this._allowNull || !this._allowBinding;
        }

        /// <summary>
        /// Gets the binding.</summary>
        /// <returns></returns>
        private Binding GetBinding()
        {
            if (this._allowBinding)
            {
                // Bound mode: the path is the field's Binding, resolved on _element with this
                // control's mode and trigger.
                var binding = new Binding(this._field.Binding)
                {
                    Source = this._element,
                    Mode = this._bindingMode,
                    UpdateSourceTrigger = this._updateSourceTrigger
                };

                #region Validations

                // The manager for this field and parameter supplies validation rules, a converter
                // and its parameter; when none is found, the binding carries no rules and no
                // converter.
                var manager = FieldTypesManager.GetFieldTypeManager(this._field, this._converterParameter);
                if (manager != null)
                {
                    // IsNotToValidate skips only the manager's rules; the converter and the
                    // validation flags below still apply.
                    if (!this.IsNotToValidate)
                    {
                        foreach (var item in manager.ValidationRules)
                        {
                            binding.ValidationRules.Add(item);
                        }
                    }

                    // A converter set through the Converter property wins over the manager's, but
                    // the converter parameter always comes from the manager.
                    binding.Converter = this._converter ?? manager.Converter;
                    binding.ConverterParameter = manager.ConverterParameter;

                    if (this._converterParameter == null)
                    {
                        this._converterParameter = manager.ConverterParameter;
                    }

                    // These flags turn IDataErrorInfo errors and exceptions raised while updating
                    // the source into validation errors, and raise Validation.Error events for
                    // them.
                    binding.ValidatesOnDataErrors = true;
                    binding.ValidatesOnExceptions = true;
                    binding.NotifyOnValidationError = true;
                    binding.NotifyOnTargetUpdated = true;
                }

                #endregion Validations

                return binding;
            }
            else
            {
                // Filter mode: the path Default is read from a new FT* object chosen below, so
                // edits never reach an element; the value is read back with GetControlValue.
                var binding = new Binding("Default");

                #region Validations

                var manager = FieldTypesManager.GetFieldTypeManager(this._field, this._converterParameter);
                if (manager != null)
                {
                    if (!this.IsNotToValidate)
                    {
                        foreach (var item in manager.ValidationRules)
                        {
                            binding.ValidationRules.Add(item);
                        }
                    }

                    // Here the Converter property is ignored and only the manager's converter is
                    // used.
                    binding.Converter = manager.Converter;
                    binding.ConverterParameter = manager.ConverterParameter;

                    if (this._converterParameter == null)
                    {
                        this._converterParameter = manager.ConverterParameter;
                    }

                    binding.ValidatesOnDataErrors = true;
                    binding.ValidatesOnExceptions = true;
                    binding.NotifyOnSourceUpdated = true;
                    binding.NotifyOnTargetUpdated = true;
                    binding.NotifyOnValidationError = true;
                }

                #endregion Validations

                // Each name gets its own default source. Non-nullable numbers, string, intTime and
                // reference also get a type rule after the manager's rules, while nullable
                // numbers, bool, color and brush get none. Names not listed leave Source unset, so
                // the path is resolved against the DataContext instead.
                switch (this._field.FieldType.Name)
                {
                    case "string":
                        binding.Source = new FTString();
                        binding.ValidationRules.Add(new StringValidationRule());
                        break;

                    case "int":
                        binding.Source = new FTInt();
                        binding.ValidationRules.Add(new IntValidationRule());
                        break;

                    case "int?":
                        binding.Source = new FTIntNullable();
                        break;

                    case "decimal":
                        binding.Source = new FTDecimal();
                        binding.ValidationRules.Add(new DecimalValidationRule());
                        break;

                    case "decimal?":
                        binding.Source = new FTDecimalNullable();
                        break;

                    case "double":
                        binding.Source = new FTDouble();
                        binding.ValidationRules.Add(new DoubleValidationRule());
                        break;

                    case "double?":
                        binding.Source = new FTDoubleNullable();
                        break;

                    case "float":
                        binding.Source = new FTFloat();
                        binding.ValidationRules.Add(new FloatValidationRule());
                        break;

                    case "intTime":
                        binding.Source = new FTIntTime();
                        binding.ValidationRules.Add(new IntTimeValidationRule());
                        break;

                    case "bool":
                        binding.Source = new FTBool();
                        break;

                    case "reference":
                        binding.Source = new FTString();
                        binding.ValidationRules.Add(new StringValidationRule());
                        break;

                    case "color":
                        binding.Source = new FTColor();
                        break;

                    case "solidColorBrush":
                        binding.Source = new FTSolidColorBrush();
                        break;
                }

                // OneTime replaces any mode, so the default is read once when the binding attaches
                // and the source is never written.
                binding.Mode = BindingMode.OneTime;
                binding.ValidatesOnDataErrors = true;
                binding.ValidatesOnExceptions = true;

                return binding;
            }
        }

        /// <summary>
        /// Creates the text box.</summary>
        private void CreateTextBox()
        {
            // The box is set up in this order: length cap, binding, style and wrapping, then
            // per-type start values and input filters, and only then shown through ControlChild.
            var txb = new TextBox();

            #region MaxLength

            // A MaxLength of -1 keeps the TextBox default of 0, which means no limit; a value such
            // as 50 caps typing and pasting at 50 characters.
            if (this._field.FieldType is FTString)
            {
                var currentMaxLength = ((FTString)this._field.FieldType).MaxLength;

                if (currentMaxLength > -1)
                {
                    txb.MaxLength = currentMaxLength;
                }
            }

            // Int types get a fixed cap of nine characters, a leading sign included.
            if (this._field.FieldType is FTInt || this._field.FieldType is FTIntNullable)
            {
                txb.MaxLength = 9;
            }

            #endregion MaxLength

            // Height is NaN when it is not set, and NaN - 5 is NaN, so the box then sizes itself;
            // with Height 30 it gets 25.
            txb.Height = this.Height - 5;
            // The binding is attached before the start values below are read, so in bound mode
            // Text already holds the element's converted value; GetBinding may also fill
            // _converterParameter here.
            this._binding = this.GetBinding();
            txb.SetBinding(TextBox.TextProperty, this._binding);
            txb.IsReadOnly = this._isReadOnly;
            txb.Style = (Style)System.Windows.Application.Current.Resources["styleTextBox"];

            var isMultiline = false;

            // A type named string is cast to FTString here, so it must be that class or the cast
            // throws.
            if (this._field.FieldType.Name == "string")
            {
                isMultiline = ((FTString)this._field.FieldType).IsMultiLine;
            }

            if (isMultiline)
            {
                txb.AcceptsReturn = true;
                txb.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                txb.TextWrapping = TextWrapping.Wrap;
            }
            else
            {
                txb.AcceptsReturn = false;
            }

            // In filter mode a preset parked in _initialValue becomes the starting text and the
            // start value is reset. In bound mode the start value is parsed from the bound text so
            // it matches what GetControlValue returns.
            switch (this._field.FieldType.Name)
            {
                case "reference":
                    if (this.IsForFilter())
                    {
                        txb.Text = this._initialValue == null ? string.Empty : this._initialValue.ToString();
                        // The start value becomes "", so a box showing preset abc compares abc
                        // with "" and reads as changed until it is cleared.
                        this._initialValue = string.Empty;
                    }

                    break;

                case "string":
                    // A preset becomes the starting text and the start value is cleared to null;
                    // without one, the start value is the current text, which in filter mode is
                    // what the OneTime FTString source shows.
                    if (this.IsForFilter() && this._initialValue != null)
                    {
                        txb.Text = this._initialValue.ToString();
                        this._initialValue = null;
                    }
                    else
                    {
                        this._initialValue = txb.Text;
                    }

                    break;

                case "float":
                    if (this.IsForFilter())
                    {
                        txb.Text = this._initialValue == null ? string.Empty : this._initialValue.ToString();
                        this._initialValue = string.Empty;
                    }
                    else
                    {
                        // float.Parse with the invariant culture throws FormatException on empty
                        // text, so a bound float field needs text that parses; 1.5 gives 1.5f.
                        this._initialValue = float.Parse(txb.Text, CultureInfo.InvariantCulture);
                    }

                    break;

                case "double":
                case "double?":
                    if (this.IsForFilter())
                    {
                        txb.Text = this._initialValue == null ? string.Empty : this._initialValue.ToString();
                        this._initialValue = string.Empty;
                    }
                    else
                    {
                        // Empty bound text gives a null start, and GetControlValue's TryParse on
                        // empty text also yields null, so the first IsChanged test reports
                        // unchanged.
                        if (string.IsNullOrEmpty(txb.Text))
                        {
                            this._initialValue = null;
                        }
                        else
                        {
                            this._initialValue = double.Parse(txb.Text, CultureInfo.InvariantCulture);
                        }
                    }

                    // Typed input is screened keystroke by keystroke, and the whole text is
                    // checked again after each change; double uses the same character check as
                    // decimal.
                    txb.PreviewTextInput += this.DoubleTextBoxPreviewTextInput;
                    txb.TextChanged += this.DoubleTextBoxTextChanged;
                    break;

                case "decimal":
                case "decimal?":
                    if (this.IsForFilter())
                    {
                        txb.Text = this._initialValue == null ? string.Empty : this._initialValue.ToString();
                        this._initialValue = string.Empty;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(txb.Text))
                        {
                            this._initialValue = null;
                        }
                        else
                        {
                            this._initialValue = decimal.Parse(txb.Text, CultureInfo.InvariantCulture);
                        }
                    }

                    txb.PreviewTextInput += this.DecimalTextBoxPreviewTextInput;
                    txb.TextChanged += this.DecimalTextBoxTextChanged;
                    break;

                // A non-empty preset is shown as text, and an empty or missing one leaves the box
                // blank; either way the start value becomes "", which GetControlValue returns for
                // a blank int box.
                case "int":
                case "int?":
                    if (this.IsForFilter())
                    {
                        if (this._initialValue != null && !this._initialValue.Equals(string.Empty))
                        {
                            txb.Text = this._initialValue.ToString();
                        }
                        else
                        {
                            txb.Text = string.Empty;
                        }

                        this._initialValue = string.Empty;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(txb.Text))
                        {
                            this._initialValue = null;
                        }
                        else
                        {
                            // The Integer style allows surrounding whitespace and a leading sign,
                            // so +42 gives 42; text that does not parse throws FormatException.
                            this._initialValue = int.Parse(txb.Text, NumberStyles.Integer, CultureInfo.InvariantCulture);
                        }
                    }

                    // Both handlers use AreAllValidIntChars, one on the typed chunk and one on the
                    // full text.
                    txb.PreviewTextInput += this.IntTextBoxPreviewTextInput;
                    txb.TextChanged += this.IntTextBoxTextChanged;

                    break;
            }

            // Assigned last, so the box enters gridMain with its binding, handlers and start value
            // already in place.
            this.ControlChild = txb;
        }

        /// <summary>
        /// Handles the TextChanged event of the intTextBox control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void IntTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            var txb = (TextBox)sender;

            // A lone "-" or "+" passes so a signed number can be typed, and a leading "-" followed
            // by digits, such as "-5", passes too.
            if (!this.AreAllValidIntChars(txb.Text))
            {
                // Clearing raises TextChanged again with empty text, which passes the check, so
                // the clear does not repeat; pasting 12a empties the box instead of keeping 12.
                txb.Text = string.Empty;
            }
        }

        /// <summary>
        /// Handles the PreviewTextInput event of the intTextBox control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs"/> instance containing the event data.</param>
        private void IntTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the typed text is checked, not the result. Typing - after 5 passes here because
            // a lone sign is accepted; the TextChanged handler then sees 5-, which fails, and
            // clears the box.
            var result = !this.AreAllValidIntChars(e.Text);

            e.Handled = result;
        }

        private void DecimalTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text, so a letter never enters the box,
            // while digits and single-character number symbols of the current culture do.
            var result = !this.AreAllValidDecimalChars(e.Text);

            e.Handled = result;
        }

        private void DecimalTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            var txb = (TextBox)sender;

            // Catches text that bypassed PreviewTextInput, such as a paste, and empties the whole
            // box when any character fails.
            if (!this.AreAllValidDecimalChars(txb.Text))
            {
                txb.Text = string.Empty;
            }
        }

        private void DoubleTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Double input uses the decimal character set, so the same symbols pass.
            var result = !this.AreAllValidDecimalChars(e.Text);

            e.Handled = result;
        }

        private void DoubleTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            var txb = (TextBox)sender;

            if (!this.AreAllValidDecimalChars(txb.Text))
            {
                txb.Text = string.Empty;
            }
        }

        private bool AreAllValidDecimalChars(string str)
        {
            // Digits plus any character equal to one of the current culture's number symbols pass;
            // an empty string passes too.
            return this.AreAllCharsDigits(str, true);
        }

        private bool IsDecimalChar(string str)
        {
            // Each comparison is against a whole symbol string and the caller passes one
            // character, so only single-character symbols can match. In a culture with a comma
            // decimal separator and a period group separator, 1,5 and 1.000 both pass character by
            // character, and so does %.
            if (str == NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator ||
                str == NumberFormatInfo.CurrentInfo.CurrencyGroupSeparator ||
                str == NumberFormatInfo.CurrentInfo.CurrencySymbol ||
                str == NumberFormatInfo.CurrentInfo.NegativeSign ||
                str == NumberFormatInfo.CurrentInfo.NegativeInfinitySymbol ||
                str == NumberFormatInfo.CurrentInfo.NumberDecimalSeparator ||
                str == NumberFormatInfo.CurrentInfo.NumberGroupSeparator ||
                str == NumberFormatInfo.CurrentInfo.PercentDecimalSeparator ||
                str == NumberFormatInfo.CurrentInfo.PercentGroupSeparator ||
                str == NumberFormatInfo.CurrentInfo.PercentSymbol ||
                str == NumberFormatInfo.CurrentInfo.PerMilleSymbol ||
                str == NumberFormatInfo.CurrentInfo.PositiveInfinitySymbol ||
                str == NumberFormatInfo.CurrentInfo.PositiveSign)
            {
                return true;
            }

            return false;
        }

        private bool AreAllValidIntChars(string str)
        {
            // A lone sign is accepted so the user can start a signed number. With the usual - and
            // + signs, + counts only when alone, so +5 fails the digit check below.
            if (str == NumberFormatInfo.CurrentInfo.NegativeSign ||
                str == NumberFormatInfo.CurrentInfo.PositiveSign)
            {
                return true;
            }

            // Only one leading negative sign is stripped: -5 checks 5 and passes, while --5 checks
            // -5 and fails.
            if (str.StartsWith(NumberFormatInfo.CurrentInfo.NegativeSign, StringComparison.Ordinal))
            {
                return this.AreAllCharsDigits(str.Substring(NumberFormatInfo.CurrentInfo.NegativeSign.Length), false);
            }

            // Empty text has no characters to fail, so it passes and a blank box is allowed.
            return this.AreAllCharsDigits(str, false);
        }

        /// <summary>
        /// char.IsDigit accepts any Unicode decimal digit, not only 0 to 9; with isDecimal true,
        /// each non-digit is also compared with the culture's number symbols.
        /// </summary>
        private bool AreAllCharsDigits(string str, bool isDecimal)
        {
            var result = true;

            for (var i = 0; i < str.Length; ++i)
            {
                var ch = str[i];

                result &= !isDecimal
                              ? char.IsDigit(ch)
                              : (char.IsDigit(ch) || this.IsDecimalChar(ch.ToString(CultureInfo.InvariantCulture)));

                // Returns at the first bad character, so the rest of the string is not inspected.
                if (!result)
                {
                    return false;
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the time text box.</summary>
        private void CreateTimeTextBox()
        {
            // The box takes _isReadOnly at creation, and a read-only box is also disabled below;
            // the mask 00:00 is handed to the masked box as its input pattern.
            var txb = new MaskedTextBox
            {
                Mask = "00:00",
                Height = this.Height - 5,
                IsReadOnly = this._isReadOnly,
                Style = (Style)System.Windows.Application.Current.Resources["styleMaskedTextBox"]
            };

            if (this._isReadOnly)
            {
                txb.IsEnabled = !this._isReadOnly;
            }

            // An FTIntTime field gets a narrow, left-aligned box.
            if (this._field.FieldType is FTIntTime)
            {
                txb.Width = 40;
                txb.HorizontalAlignment = HorizontalAlignment.Left;
            }

            this._binding = this.GetBinding();
            txb.SetBinding(TextBox.TextProperty, this._binding);

            var intTimeConverter = new IntTimeConverter();

            // In filter mode the preset is parsed as an integer and turned into display text with
            // the converter parameter; int.Parse throws when the preset is not integer text.
            // Without a preset the box gets __:__, the text GetControlValue returns unchanged for
            // a filter time box.
            if (this.IsForFilter())
            {
                if (this._initialValue != null)
                {
                    txb.Text = intTimeConverter
                        .Convert(int.Parse(this._initialValue.ToString()),
                                 typeof(string),
                                 this._converterParameter,
                                 null).ToString();
                }
                else
                {
                    txb.Text = "__:__";
                }
            }
            else
            {
                // In bound mode the start value is the bound text converted back through
                // IntTimeConverter with the converter parameter.
                this._initialValue = intTimeConverter
                    .ConvertBack(txb.Text,
                                 typeof(string),
                                 this._converterParameter,
                                 null);
            }

            this.ControlChild = txb;
        }

        /// <summary>
        /// Gets the binding date.</summary>
        /// <returns></returns>
        private Binding GetBindingDateTime()
        {
            // A plain path binding on the element, with no converter, validation rules or error
            // flags; both date editors use it.
            var binding = new Binding(this._field.Binding)
            {
                Source = this._element,
                Mode = this._bindingMode,
                UpdateSourceTrigger = this._updateSourceTrigger
            };

            return binding;
        }

        /// <summary>
        /// Creates the date picker.</summary>
        private void CreateDatePicker()
        {
            // A read-only date shows as a read-only text box formatted by DateTimeConverter, not
            // as a picker; this path sets neither _binding nor _initialValue.
            if (this._isReadOnly)
            {
                var txb = new TextBox
                {
                    Style = (Style)System.Windows.Application.Current.Resources["styleTextBox"],
                    Height = this.Height - 5,
                    IsReadOnly = true,
                };

                var binding = this.GetBindingDateTime();
                binding.Converter = new DateTimeConverter();
                binding.ConverterParameter = DateTimeTypeConverter.ofDatePickerString;

                txb.SetBinding(TextBox.TextProperty, binding);

                this.ControlChild = txb;
            }
            else
            {
                // The picker follows the current culture's language and short date format and
                // opens on today's date.
                var datePicker = new DatePicker()
                                     {
                                         Style = (Style)System.Windows.Application.Current.Resources["styleDatePicker"],
                                         Height = this.Height - 5,
                                         Language = System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag),
                                         SelectedDateFormat = Microsoft.Windows.Controls.DatePickerFormat.Short,
                                         DisplayDate = DateTime.Now,
                                     };

                // Only bound mode ties SelectedDate to the element; a filter picker starts empty.
                if (this._allowBinding)
                {
                    this._binding = this.GetBindingDateTime();
                    datePicker.SetBinding(DatePicker.SelectedDateProperty, this._binding);
                }
                else
                {
                    datePicker.SelectedDate = null;
                }

                datePicker.SelectedDateChanged += this.datePicker_SelectedDateChanged;
                // Read after the binding attaches, so the start value is the element's date, or
                // null for a filter picker.
                this._initialValue = datePicker.SelectedDate;
                this.ControlChild = datePicker;
            }
        }

        private void datePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            DateTime newDate;

            // Clearing the date leaves AddedItems empty, so the index throws and the catch puts
            // back the removed date; a picker that holds a date is therefore restored instead of
            // left empty.
            try
            {
                newDate = (DateTime)e.AddedItems[0];
            }
            catch
            {
                ((DatePicker)e.Source).SelectedDate = (DateTime)e.RemovedItems[0];
            }
        }

        /// <summary>
        /// Gets the enum binding.</summary>
        /// <returns></returns>
        private Binding GetEnumBinding()
        {
            // The path is the field's Name, not its Binding, and no Source is set, so it resolves
            // against the DataContext that CreateComboBoxEnum sets to the element.
            var binding = new Binding(this._field.Name);

            if (this._allowBinding)
            {
                binding.Mode = this._bindingMode;
            }
            else
            {
                // Filter mode reads once and never writes back.
                binding.Mode = BindingMode.OneTime;
            }

            binding.ValidatesOnDataErrors = true;
            binding.UpdateSourceTrigger = this._updateSourceTrigger;

            return binding;
        }

        /// <summary>
        /// Creates the combo box enum.</summary>
        private void CreateComboBoxEnum()
        {
            // Set before the binding so the Name path resolves against the element.
            this.DataContext = this._element;

            // The field type must implement IEnum, or the cast throws.
            var enm = (IEnum)this._field.FieldType;

            var cmb = new ComboBox
            {
                Height = this.Height - 5,
                Style = (Style)System.Windows.Application.Current.Resources["styleComboBox"],
            };

            this._binding = this.GetEnumBinding();
            // Values pass through an EnumValueConverter built from the enum type and the
            // application resources; the LostFocus trigger replaces this control's setting, so a
            // choice is written when the combo loses focus.
            this._binding.Converter = new EnumValueConverter(enm, System.Windows.Application.Current.Resources);
            this._binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            cmb.SetBinding(Selector.SelectedValueProperty, this._binding);

            // The empty first entry shifts every enum item down one index, and the raw
            // SelectedIndex values used below and in GetControlValue include that shift.
            if (this._allowNull)
            {
                cmb.Items.Add(string.Empty);
            }

            foreach (var item in enm.EnumItems)
            {
                object itemValue;

                try
                {
                    // A missing key makes the indexer return null and ToString throw, and the
                    // catch falls back to the item's own Label.
                    itemValue = System.Windows.Application.Current.Resources[item.LabelKey].ToString();
                }
                catch
                {
                    itemValue = item.Label;
                }

                cmb.Items.Add(itemValue.ToString());
            }

            cmb.IsEnabled = !this._isReadOnly;
            // Starts on the first entry, which is the empty one when null is allowed.
            cmb.SelectedIndex = 0;

            if (this.IsForFilter() && this._initialValue != null)
            {
                // The preset is read as one-based: preset 2 selects index 1, the second entry,
                // which is the first enum item when an empty entry leads.
                cmb.SelectedIndex = int.Parse(this._initialValue.ToString()) - 1;
            }

            if (!this._allowNull)
            {
                // In both modes the start is SelectedIndex, the same raw index GetControlValue
                // returns.
                this._initialValue = cmb.SelectedIndex;
            }
            else
            {
                this._initialValue = cmb.SelectedIndex;
            }

            this.ControlChild = cmb;
        }

        private IEnumerable GetReferenceElements()
        {
            IEnumerable elements = null;

            // Returns null when the type has no picker; callers that add an empty item then list
            // only that item.
            if (this._field.FieldType.IsReference && ((FTReference)this._field.FieldType).Picker != null)
            {
                elements = ((FTReference)this._field.FieldType).Picker.GetElements(this._element, this._field.Name);
            }

            return elements;
        }

        /// <summary>
        /// Gets the reference binding.</summary>
        /// <returns></returns>
        private Binding GetReferenceBinding()
        {
            // Bound to the field's Name on the element. Unlike GetBinding, this does not back-fill
            // _converterParameter, and the trigger is applied even when no manager is found.
            var binding = new Binding(this._field.Name);
            binding.Mode = this._bindingMode;
            binding.Source = this._element;

            var manager = FieldTypesManager.GetFieldTypeManager(this._field, this._converterParameter);
            if (manager != null)
            {
                if (!this.IsNotToValidate)
                {
                    foreach (var item in manager.ValidationRules)
                    {
                        binding.ValidationRules.Add(item);
                    }
                }

                binding.Converter = this._converter ?? manager.Converter;
                binding.ConverterParameter = manager.ConverterParameter;
                binding.ValidatesOnDataErrors = true;
                binding.ValidatesOnExceptions = true;
                binding.NotifyOnSourceUpdated = true;
                binding.NotifyOnTargetUpdated = true;
                binding.NotifyOnValidationError = true;
            }

            binding.UpdateSourceTrigger = this._updateSourceTrigger;

            return binding;
        }

        /// <summary>
        /// Creates the combo box reference.</summary>
        private void CreateComboBoxReference()
        {
            // The element is both the DataContext and the binding Source.
            this.DataContext = this._element;
            var cmb = new ComboBox
            {
                Name = this.Field.Name,
                Height = this.Height - 5,
                Style = (Style)System.Windows.Application.Current.Resources["styleComboBox"],
            };

            // Read-only changes only IsEnabled; the combo is not editable in either case.
            if (!this._isReadOnly)
            {
                cmb.IsReadOnly = false;
                cmb.IsEditable = false;
                cmb.IsEnabled = true;
            }
            else
            {
                cmb.IsReadOnly = false;
                cmb.IsEditable = false;
                cmb.IsEnabled = false;
            }

            // The display path is the last segment of the dotted path: Owner.Name has its last dot
            // at 5, so the substring starts at 6 and yields Name; a path with no dot gives -1 + 1
            // = 0 and keeps the whole string.
            if (this.BindingValue == string.Empty)
            {
                cmb.DisplayMemberPath = this._field.Binding.Substring(this._field.Binding.LastIndexOf('.') + 1);
            }
            else
            {
                cmb.DisplayMemberPath = this.BindingValue.Substring(this.BindingValue.LastIndexOf('.') + 1);
            }

            this._binding = this.GetReferenceBinding();
            cmb.SetBinding(Selector.SelectedValueProperty, this._binding);

            if (!this._field.AllowNull)
            {
                // Utils.SortElements receives the items and the display path; when the picker
                // returns null, ItemsSource is null and the list stays empty.
                cmb.ItemsSource = this.GetReferenceElements();

                Utils.SortElements(cmb.ItemsSource, cmb.DisplayMemberPath);
            }
            else
            {
                // A nullable field lists an EmptyItem with an empty Name first, so choosing it
                // yields that item as SelectedValue rather than null.
                var list = new List<object> { new EmptyItem { Name = string.Empty } };

                foreach (IFieldValues item in this.GetReferenceElements() ?? new object[0])
                {
                    list.Add(item);
                }

                cmb.ItemsSource = list;
            }

            // The start value is the selected value, the same item GetControlValue returns.
            this._initialValue = cmb.SelectedValue;

            this.ControlChild = cmb;
        }

        /// <summary>
        /// Creates the color button.</summary>
        private void CreateColorButton()
        {
            // The button's Content takes the main binding, and its background and foreground come
            // from two one-way bindings through SolidColorBrushConvert.
            var btn = new ColorButton
            {
                Height = this.Height - 5
            };

            this._binding = this.GetBinding();
            btn.SetBinding(ContentProperty, this._binding);
            // The same value is converted twice, with BackColor and with ForeColor as the
            // parameter, giving the fill and the text brush.
            btn.SetBinding(BackgroundProperty, this.GetColorBinding("BackColor"));
            btn.SetBinding(ForegroundProperty, this.GetColorBinding("ForeColor"));
            btn.IsEnabled = !this._isReadOnly;

            // A click opens the color dialog through BrushButtonClick, and a FillColorChanged
            // event applies its brush through SetNewColor.
            btn.Click += this.BrushButtonClick;
            btn.FillColorChanged += this.button_FillColorChanged;

            // The start value is the background brush, the same object GetControlValue returns.
            this._initialValue = btn.Background;
            this.ControlChild = btn;
        }

        /// <summary>
        /// Creates the brush button.</summary>
        private void CreateBrushButton()
        {
            // Here the main binding drives Background through BrushToSolidConverter, replacing any
            // converter GetBinding chose, and the text brush comes from GetBrushBinding.
            var btn = new ColorButton
            {
                Height = this.Height - 5
            };

            this._binding = this.GetBinding();
            this._binding.Converter = new BrushToSolidConverter();

            btn.SetBinding(BackgroundProperty, this._binding);
            btn.SetBinding(ForegroundProperty, this.GetBrushBinding());
            btn.IsEnabled = !this._isReadOnly;

            btn.Click += this.BrushButtonClick;
            btn.FillColorChanged += this.button_FillColorChanged;

            var converter = new ColorConverter();

            // When the binding produced a background, its color becomes the button label through
            // ColorConverter; the cast requires that brush to be a SolidColorBrush.
            if (btn.Background != null)
            {
                btn.Label = (string)converter.Convert(((SolidColorBrush)btn.Background).Color,
                                              typeof(Color),
                                              null,
                                              null);
            }

            // The start value is the background brush object.
            this._initialValue = btn.Background;
            this.ControlChild = btn;

            // Makes this control a focus scope of its own, so logical focus inside it, such as the
            // focus SetChildFocused gives after the dialog, is tracked within this control.
            FocusManager.SetIsFocusScope(this, true);
        }

        /// <summary>
        /// Sets the new color.</summary>
        /// <param name="selectedColor">Color of the selected.</param>
        /// <param name="button">The button.</param>
        private void SetNewColor(Color selectedColor, ColorButton button)
        {
            // The fill and text brushes come from the same color converted with BackColor and with
            // ForeColor, and the label is the color's text form.
            var convert = new SolidColorBrushConvert();

            button.Foreground = (SolidColorBrush)convert.Convert(Utils.ConvertColorType(selectedColor),
                                                                 typeof(Color),
                                                                 "ForeColor",
                                                                 null);
            button.Background = (SolidColorBrush)convert.Convert(Utils.ConvertColorType(selectedColor),
                                                    typeof(Color),
                                                    "BackColor",
                                                    null);

            button.Label = (String)new ColorConverter().Convert(Utils.ConvertColorType(selectedColor), typeof(Color), null, null);

            if (this._element != null)
            {
                // With an element present, a brush of the chosen color is written directly into
                // the field named Field.Name, without waiting for UpdateExplicitElement; with no
                // element, only the button shows the change.
                this._element.Set(this.Field.Name, new SolidColorBrush(selectedColor));
            }
        }

        /// <summary>
        /// Gets the color binding.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private Binding GetColorBinding(string parameter)
        {
            // Bound mode reads the element one way only, and filter mode reads a new FTColor once;
            // the parameter picks the fill or the text conversion.
            if (this._allowBinding)
            {
                var binding = new Binding(this._field.Binding)
                {
                    Source = this._element,
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = this._updateSourceTrigger,
                    Converter = new SolidColorBrushConvert(),
                    ConverterParameter = parameter
                };

                return binding;
            }
            else
            {
                var binding = new Binding("Default")
                {
                    Source = new FTColor(),
                    Mode = BindingMode.OneTime,
                    Converter = new SolidColorBrushConvert(),
                    ConverterParameter = parameter
                };

                return binding;
            }
        }

        /// <summary>
        /// Gets the brush binding.</summary>
        /// <returns></returns>
        private Binding GetBrushBinding()
        {
            // Bound mode derives the text brush from the element's value through
            // BrightnessConverter; filter mode starts from a white FTSolidColorBrush with no
            // converter.
            if (this._allowBinding)
            {
                var binding = new Binding(this._field.Binding)
                {
                    Source = this._element,
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = this._updateSourceTrigger,
                    Converter = new BrightnessConverter()
                };

                return binding;
            }
            else
            {
                var binding = new Binding("Default")
                {
                    Source = new FTSolidColorBrush(new SolidColorBrush(Colors.White)),
                    Mode = BindingMode.OneTime
                };

                return binding;
            }
        }

        /// <summary>
        /// Creates the check box.</summary>
        private void CreateCheckBox()
        {
            var chb = new CheckBox
            {
                Height = this.Height - 5,
                Style = (Style)System.Windows.Application.Current.Resources["styleCheckBox"],
            };
            var b = (SolidColorBrush)System.Windows.Application.Current.Resources["LabelForegroundBrush"];
            if (b != null)
            {
                chb.Foreground = b;
            }

            // The path is BindingValue when set, otherwise the field's Binding; no converter or
            // validation rules are attached.
            this._binding = this.BindingValue == string.Empty ? new Binding(this._field.Binding) : new Binding(this.BindingValue);
            this._binding.Source = this._element;
            this._binding.Mode = this._bindingMode;
            this._binding.UpdateSourceTrigger = this._updateSourceTrigger;

            chb.SetBinding(ToggleButton.IsCheckedProperty, this._binding);

            // The check box's own Content carries the field label looked up by ResourcesManager.
            chb.Content = ResourcesManager.GetLabel(System.Windows.Application.Current.Resources,
               this._field);
            chb.IsEnabled = !this._isReadOnly;
            // Three-state lets the box hold null, which GetControlValue returns as IsChecked.
            chb.IsThreeState = this._allowNull;

            // An indeterminate box leaves _initialValue unchanged.
            if (chb.IsChecked != null)
            {
                this._initialValue = chb.IsChecked.Value;
            }

            this.ControlChild = chb;
        }

        /// <summary>
        /// Creates the bool combo box.</summary>
        private void CreateBoolComboBox()
        {
            // Filter bool: the items are this control's own trueValue and falseValue resources,
            // with an empty first entry, selected at start, when null is allowed.
            var cmb = new ComboBox
            {
                Height = this.Height - 5,
                Style = (Style)System.Windows.Application.Current.Resources["styleComboBox"],
            };

            if (this._allowNull)
            {
                cmb.Items.Add(string.Empty);
                cmb.SelectedIndex = 0;
            }

            cmb.Items.Add(this.Resources["trueValue"]);
            cmb.Items.Add(this.Resources["falseValue"]);

            // A preset of True or False, the text bool.ToString gives, selects the matching item;
            // any other preset leaves the selection as it is.
            if (this._initialValue != null)
            {
                if (this._initialValue.Equals("True"))
                {
                    cmb.SelectedValue = (string)this.Resources["trueValue"];
                }

                if (this._initialValue.Equals("False"))
                {
                    cmb.SelectedValue = (string)this.Resources["falseValue"];
                }
            }

            // The start value maps the selection the same way GetControlValue does: true, false,
            // or null for the empty entry or for no selection.
            if ((string)cmb.SelectedValue == (string)this.Resources["trueValue"])
            {
                this._initialValue = true;
            }
            else if ((string)cmb.SelectedValue == (string)this.Resources["falseValue"])
            {
                this._initialValue = false;
            }
            else
            {
                this._initialValue = null;
            }

            this.ControlChild = cmb;
        }

        /// <summary>
        /// Gets the control value.</summary>
        /// <returns></returns>
        public object GetControlValue()
        {
            // The type checks run in order and the first matching type returns.
            if (this._controlChild is TimeTextBox)
            {
                // A filter time box still showing __:__ returns that text as it is, not a
                // converted number.
                if (((TimeTextBox)this._controlChild).Text == "__:__" && this.IsForFilter())
                {
                    return ((TimeTextBox)this._controlChild).Text;
                }

                var intTimeConverter = new IntTimeConverter();

                return intTimeConverter.ConvertBack(((TimeTextBox)this._controlChild).Text,
                                                    typeof(string),
                                                    this._converterParameter,
                                                    null);
            }

            if (this._controlChild is ColorButton)
            {
                // A color button returns its background brush, the same kind of object the color
                // and brush create methods store as their start value.
                return this._controlChild.Background;
            }

            if (this._controlChild is TextBox)
            {
                var intTimeConverter = new IntTimeConverter();

                switch (this._field.FieldType.Name)
                {
                    // Here the editor is cast to MaskedTextBox and converted back with the fixed
                    // parameter hh:mm, not with the stored converter parameter.
                    case "intTime":
                        return intTimeConverter.ConvertBack(((MaskedTextBox)this._controlChild).Text,
                                                            typeof(int),
                                                            "hh:mm",
                                                            null);
                    case "string":
                        return ((TextBox)this._controlChild).Text;

                    case "float":
                        // Empty filter text returns "", matching the filter start value; any other
                        // text goes to float.Parse, which throws on empty bound text or on text
                        // that does not parse.
                        if (((TextBox)this._controlChild).Text == string.Empty && this.IsForFilter())
                        {
                            return string.Empty;
                        }
                        else
                        {
                            return float.Parse(((TextBox)this._controlChild).Text, CultureInfo.InvariantCulture);
                        }

                    case "double":
                    case "double?":
                        if (((TextBox)this._controlChild).Text == string.Empty && this.IsForFilter())
                        {
                            return string.Empty;
                        }
                        else
                        {
                            double value;
                            // The Float style with the invariant culture parses 2.5 as 2.5 but
                            // rejects 1,000 because it does not allow group separators; any
                            // failure returns null.
                            if (double.TryParse(((TextBox)this._controlChild).Text, NumberStyles.Float, CultureInfo.InvariantCulture,
                                               out value))
                            {
                                return value;
                            }
                            else
                            {
                                return null;
                            }
                        }

                    case "decimal":
                    case "decimal?":
                        if (((TextBox)this._controlChild).Text == string.Empty && this.IsForFilter())
                        {
                            return string.Empty;
                        }
                        else
                        {
                            decimal value;
                            // Decimal follows the same rules, so 1e3 parses to 1000 because the
                            // Float style allows an exponent.
                            if (decimal.TryParse(((TextBox)this._controlChild).Text, NumberStyles.Float,
                                                 CultureInfo.InvariantCulture, out value))
                            {
                                return value;
                            }
                            else
                            {
                                return null;
                            }
                        }

                    case "int":
                    case "int?":
                        // Empty text returns "" in both modes; a bound int with empty text has a
                        // null start, and IsChanged's empty-string test then reports unchanged.
                        if (((TextBox)this._controlChild).Text == string.Empty)
                        {
                            return string.Empty;
                        }
                        else
                        {
                            int value;
                            // The Integer style allows a leading sign and surrounding whitespace,
                            // so " -7 " gives -7; a lone - that the input filter lets through
                            // fails to parse and returns null.
                            if (int.TryParse(((TextBox)this._controlChild).Text, NumberStyles.Integer,
                                             CultureInfo.InvariantCulture, out value))
                            {
                                return value;
                            }
                            else
                            {
                                return null;
                            }
                        }

                    default:
                        return ((TextBox)this._controlChild).Text;
                }
            }

            if (this._controlChild is CheckBox)
            {
                // A nullable bool, null for an indeterminate three-state box.
                return ((CheckBox)this._controlChild).IsChecked;
            }

            if (this._controlChild is ComboBox)
            {
                if (this._field.FieldType.IsEnum)
                {
                    // Enum combos return the raw index, counting the empty entry when null is
                    // allowed.
                    return ((ComboBox)this._controlChild).SelectedIndex;
                }

                if (this._field.FieldType.Name == "bool")
                {
                    if ((string)((ComboBox)this._controlChild).SelectedValue == (string)this.Resources["trueValue"])
                    {
                        return true;
                    }

                    if ((string)((ComboBox)this._controlChild).SelectedValue == (string)this.Resources["falseValue"])
                    {
                        return false;
                    }

                    return null;
                }
                else
                {
                    // Without a SelectedValuePath, SelectedValue is the selected item itself, so a
                    // reference combo returns the picked element or the EmptyItem.
                    return ((ComboBox)this._controlChild).SelectedValue;
                }
            }

            if (this._controlChild is Button)
            {
                // Any other button returns the Color of its background, a value rather than a
                // brush; the cast needs a SolidColorBrush.
                return ((SolidColorBrush)this._controlChild.Background).Color;
            }

            if (this._controlChild is DatePicker)
            {
                // A nullable DateTime, null when nothing is picked.
                return ((DatePicker)this._controlChild).SelectedDate;
            }

            return null;
        }

        /// <summary>
        /// Updates the explicit element.</summary>
        /// <exception cref="System.Exception">Binding is not allowed for this control.</exception>
        public void UpdateExplicitElement()
        {
            // Pushes the editor's main binding to the element; with the Explicit trigger this is
            // the only way a bound edit is stored. Filter mode has no element and throws with the
            // ftControlUpdateExplicitError resource text.
            if (this._allowBinding)
            {
                BindingExpression be = null;

                if (this._controlChild is TextBox)
                {
                    be = this._controlChild.GetBindingExpression(TextBox.TextProperty);
                }

                if (this._controlChild is CheckBox)
                {
                    be = this._controlChild.GetBindingExpression(ToggleButton.IsCheckedProperty);
                }

                // The expression is picked by editor type, and a later match replaces an earlier
                // one.
                if (this._controlChild is ComboBox)
                {
                    be = this._field.FieldType.IsEnum
                             ? this._controlChild.GetBindingExpression(Selector.SelectedIndexProperty)
                             : this._controlChild.GetBindingExpression(Selector.SelectedValueProperty);
                }

                if (this._controlChild is Button)
                {
                    be = this._controlChild.GetBindingExpression(ContentProperty);
                }

                if (this._controlChild is DatePicker)
                {
                    be = this._controlChild.GetBindingExpression(DatePicker.SelectedDateProperty);
                }

                // An editor with no binding on the checked property has no expression, and nothing
                // is pushed.
                if (be != null)
                {
                    be.UpdateSource();
                }
            }
            else
            {
                throw new Exception(this.Resources["ftControlUpdateExplicitError"].ToString());
            }
        }

        /// <summary>
        /// Handles the Click event of the ColorButton control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ColorButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens a Windows Forms ColorDialog seeded with the button's current fill; on OK it
            // restyles the button and writes the color text into Content.
            var button = (Button)sender;

            var previus = (SolidColorBrush)button.Background;

            // With no host window, no dialog is shown.
            var parent = Window.GetWindow(this);

            if (parent != null)
            {
                var colorResult = false;

                var dlg = new ColorDialog
                {
                    FullOpen = true,
                    Color = System.Drawing.Color.FromArgb(previus.Color.A,
                                                          previus.Color.R,
                                                          previus.Color.G,
                                                          previus.Color.B)
                };

                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    colorResult = true;
                }

                if (colorResult)
                {
                    // FromRgb makes the result opaque, so an alpha below 255 in the previous fill
                    // is not kept.
                    var selectedColor = System.Windows.Media.Color.FromRgb(dlg.Color.R,
                                                                       dlg.Color.G,
                                                                       dlg.Color.B);

                    var convert = new SolidColorBrushConvert();

                    var converter = new ColorConverter();

                    button.Background = (SolidColorBrush)convert.Convert(selectedColor,
                                                                         typeof(Color),
                                                                         "BackColor",
                                                                         null);
                    button.Foreground = (SolidColorBrush)convert.Convert(selectedColor,
                                                                         typeof(Color),
                                                                         "ForeColor",
                                                                         null);

                    button.Content = converter.Convert(selectedColor, typeof(Color), null, null);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the brushButton control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BrushButtonClick(object sender, RoutedEventArgs e)
        {
            // Works like ColorButton_Click, but also keeps the dialog's custom color slots in the
            // CustomColors setting and stores the chosen color through SetNewColor.
            var brushButton = (TextBlock)sender;
            var previus = (SolidColorBrush)brushButton.Background;

            var parent = Window.GetWindow(this);

            if (parent != null)
            {
                var colorResult = false;

                var dlg = new ColorDialog
                {
                    FullOpen = true,
                    Color = System.Drawing.Color.FromArgb(previus.Color.A,
                                                          previus.Color.R,
                                                          previus.Color.G,
                                                          previus.Color.B)
                };

                // The setting holds integers separated by semicolons: 10;20; splits into 10 and 20
                // because empty entries are dropped, and a non-integer entry makes int.Parse
                // throw.
                if (Settings.Default.CustomColors != string.Empty)
                {
                    var colors = Settings.Default.CustomColors.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    var customColors = new int[colors.Length];

                    for (var i = 0; i < colors.Length; i++)
                    {
                        customColors[i] = int.Parse(colors[i]);
                    }

                    dlg.CustomColors = customColors;
                }

                // Only an OK result saves; the custom colors are written back as each value
                // followed by a semicolon, the form the split above reads.
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var str = new StringBuilder();
                    foreach (var color in dlg.CustomColors)
                    {
                        str.Append(color);
                        str.Append(";");
                    }

                    Settings.Default.CustomColors = str.ToString();

                    Settings.Default.Save();

                    colorResult = true;
                }

                if (colorResult)
                {
                    var selectedColor = System.Windows.Media.Color.FromRgb(dlg.Color.R,
                                                                           dlg.Color.G,
                                                                           dlg.Color.B);

                    // The color goes to the hosted editor, which must be a ColorButton, not to the
                    // sender.
                    this.SetNewColor(selectedColor, (ColorButton)this._controlChild);
                }
                // Focus returns to the editor whether the dialog was accepted or cancelled.
                this.SetChildFocused();
            }
        }

        /// <summary>
        /// Handles the FillColorChanged event of the Button control.</summary>
        /// <param name="newColor">The new color.</param>
        private void button_FillColorChanged(SolidColorBrush newColor)
        {
            // The new brush's color takes the same path as a dialog choice, including the write
            // into the element.
            this.SetNewColor(newColor.Color, (ColorButton)this._controlChild);
        }

        /// <summary>
        /// Handles the Loaded event of the FTControl control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        /// <exception cref="Exception">A field with binding is set but no element is given.</exception>
        private void FTControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Builds only when a field is set and an element is either present in bound mode or
            // absent in filter mode; a field without an element in bound mode throws with the
            // ftControlLoadtError resource text.
            if (!this._isCreated)
            {
                // && binds tighter than ||, so this reads as (field and element and binding) or
                // (field and no element and no binding).
                if (this._field != null && this._element != null && this._allowBinding ||
                    (this._field != null && this._element == null && !this._allowBinding))
                {
                    if (!this._isCreated)
                    {
                        this.CreateControl();
                        this._isCreated = true;
                    }
                }

                if (this._field != null && this._element == null && this._allowBinding)
                {
                    throw new Exception(this.Resources["ftControlLoadtError"].ToString());
                }

                // Marked created even when nothing was built, so a later Loaded does not retry.
                // The throw comes before this line, so a missing element in bound mode leaves the
                // flag unset and the next Loaded tries again.
                this._isCreated = true;
            }
        }

        #endregion Methods
    }
}
