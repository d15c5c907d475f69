/*
 * Builds a vertical form of editors for one EntityType. When the control loads, it reads the
 * fields of the view named ViewName, creates one FieldEditorItem for each writable field that is
 * not a collection or list reference, and gives each its own grid row sized to its ControlHeight.
 * The editors are kept in _dicFieldEditor by field name, and the error, change, value and focus
 * methods all look them up there. Element, EntityType, the binding settings, IsReadOnly and
 * FieldsDisabled are copied into each editor once, at creation, so they must be set before Loaded
 * fires.
 */
using Dradetro.FieldValues.Base;
using Dradetro.WPF.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// Control to create automatically a FieldName - FieldEditor in a grid.
    /// </summary>
    public partial class FieldsEditor : UserControl
    {
        #region Fields
        private EntityType _entityType;
        private IFieldValues _element;
        /// <summary>
        /// Halved for each editor, so neighbouring editors together keep this distance apart.
        /// </summary>
        private int _verticalDistance;
        private int _horizontalDistance;
        /// <summary>
        /// Width in pixels of the label column; it starts at 70 and can only grow to the estimate
        /// from GetMaxLeftMargin.
        /// </summary>
        private int _leftMargin;
        /// <summary>
        /// Maps each field name to its editor; Add throws if two fields share a Name, so each name
        /// has one editor.
        /// </summary>
        private Dictionary<string, FieldEditor> _dicFieldEditor;
        private bool _isReadOnly;
        private bool _allowBinding;
        private bool _allowNull;
        private BindingMode _bindingMode;
        private UpdateSourceTrigger _updateSourceTrigger;
        /// <summary>
        /// Set once the grid is built, so a later Loaded event does not add the rows a second time.
        /// </summary>
        private bool _isCreated;
        /// <summary>
        /// The first editor created, used by SetFirstControlFocused and by the single-Boolean
        /// layout check.
        /// </summary>
        private FieldEditor _firstFieldEditor;
        /// <summary>
        /// In filter mode Boolean fields count toward the label width and keep their margin.
        /// </summary>
        private bool _isForFilter;
        private List<string> _fieldsDisabled;
        #endregion
        #region Constructors
        public FieldsEditor()
        {
            InitializeComponent();
            _verticalDistance = 10;
            _horizontalDistance = 10;
            _leftMargin = 70;
            _dicFieldEditor = new Dictionary<string, FieldEditor>();
            // With TwoWay and Explicit, edits stay in the controls until UpdateExplicitElement
            // pushes them into Element.
            _bindingMode = System.Windows.Data.BindingMode.TwoWay;
            _updateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.Explicit;
            _isCreated = false;
            _firstFieldEditor = null;
            _isForFilter = false;
            // Name of the view passed to Utils.GetViewFields unless it is changed before loading.
            this.ViewName = "default";
        }
        #endregion
        #region Properties
        public bool IsForFilter
        {
            get { return _isForFilter; }
            set { _isForFilter = value; }
        }
        public bool AllowNull
        {
            get { return _allowNull; }
            set { _allowNull = value; }
        }
        public bool AllowBinding
        {
            get { return _allowBinding; }
            set { _allowBinding = value; }
        }
        public EntityType EntityType
        {
            get { return _entityType; }
            set { _entityType = value; }
        }
        public IFieldValues Element
        {
            get { return _element; }
            set { _element = value; }
        }
        public int VerticalDistance
        {
            get { return _verticalDistance; }
            set { _verticalDistance = value; }
        }
        public int LeftMargin
        {
            get { return _leftMargin; }
            set { _leftMargin = value; }
        }
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; }
        }
        public BindingMode BindingMode
        {
            get { return _bindingMode; }
            set { _bindingMode = value; }
        }
        public UpdateSourceTrigger UpdateSourceTrigger
        {
            get { return _updateSourceTrigger; }
            set { _updateSourceTrigger = value; }
        }
        public bool IsNotToValidate { get; set; }
        public string ViewName { get; set; }

        /// <summary>
        /// Never returns null; names added here before loading make those fields read-only.
        /// </summary>
        public List<string> FieldsDisabled
        {
            get
            {
                if (_fieldsDisabled == null)
                {
                    _fieldsDisabled = new List<string>();
                }
                return _fieldsDisabled;
            }
        }

        #endregion
        #region Private Methods
        private void CreateFieldsEditor()
        {
            // list of Base.Field
            var fields = Utils.GetViewFields(this.EntityType, ViewName);
            // The margin is never reduced below the configured value: with LeftMargin 70 and a
            // longest label of 12 characters it becomes max(70, 84) = 84.
            _leftMargin = Math.Max(_leftMargin, GetMaxLeftMargin(fields));
            FieldEditorItem fieldEditor;
            int tabIndex = 0;
            foreach (Field field in fields.Values)
            {
                if (field.AllowWrite)
                {
                    // Non-reference fields pass; a reference field passes only when it is neither
                    // IsCollection nor IsList, so collection and list references get no editor.
                    if (!field.FieldType.IsReference || (!((IReference)field.FieldType).IsCollection && !((IReference)field.FieldType).IsList))
                    {
                        fieldEditor = new FieldEditorItem(this);
                        fieldEditor.Field = field;
                        fieldEditor.Element = _element;
                        fieldEditor.BindingMode = _bindingMode;
                        fieldEditor.UpdateSourceTrigger = _updateSourceTrigger;
                        fieldEditor.LeftMargin = _leftMargin;
                        fieldEditor.AllowBinding = _allowBinding;
                        // Tab order follows the order in which the view's fields are enumerated,
                        // counting only those that get an editor.
                        fieldEditor.TabIndex = (tabIndex++);
                        // Row heights are 60 for multi-line strings, 35 for DateTime and 30 for
                        // anything else; a String field's type must be an FTString for the cast to
                        // work.
                        if (field.FieldType.Type == typeof(String) && ((FTString)field.FieldType).IsMultiLine)
                        {
                            fieldEditor.ControlHeight = 60;
                        }
                        else if (field.FieldType.Type == typeof(DateTime))
                        {
                            fieldEditor.ControlHeight = 35;
                        }
                        else
                        {
                            fieldEditor.ControlHeight = 30;
                        }
                        fieldEditor.IsNotToValidate = this.IsNotToValidate;
                        fieldEditor.LayoutView = LayoutView.List;
                        fieldEditor.VerticalDistance = _verticalDistance / 2;
                        fieldEditor.HorizontalDistance = _horizontalDistance;
                        fieldEditor.AllowBinding = _allowBinding;
                        fieldEditor.AllowNull = _allowNull;
                        fieldEditor.IsReadOnly = _isReadOnly;
                        // A name in FieldsDisabled forces read-only even when IsReadOnly is false;
                        // names match exactly, with case.
                        foreach (var fieldDisabled in FieldsDisabled)
                        {
                            if (fieldDisabled == field.Name)
                            {
                                fieldEditor.IsReadOnly = true;
                            }
                        }
                        _dicFieldEditor.Add(field.Name, fieldEditor);
                        if (_firstFieldEditor == null)
                        {
                            _firstFieldEditor = fieldEditor;
                        }
                    }
                }
            }
            // A form holding only one Boolean field, outside filter mode, drops the label column,
            // so that editor starts at the left edge.
            if (_dicFieldEditor.Count == 1 && _firstFieldEditor.Field.FieldType.Type == typeof(Boolean) && !IsForFilter)
            {
                _leftMargin = 0;
                _firstFieldEditor.LeftMargin = 0;
            }
        }
        /// <summary>
        /// Returns a value indicating whether there are errors.
        /// </summary>
        /// <returns><c>true</c> if one or more fields have errors; otherwise <c>false</c>.</returns>
        public bool HasErrors()
        {
            // Stops at the first editor that reports an error.
            foreach (FieldEditor fieldEditor in _dicFieldEditor.Values)
            {
                if (fieldEditor.HasError)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns a value indicating whether there are errors in the specified field.
        /// </summary>
        /// <returns><c>true</c> if the field have controls with errors; otherwise, <c>false</c>.</returns>
        public bool HasErrors(string fieldName)
        {
            // An unknown field name gives false instead of throwing.
            FieldEditor fieldEditor;
            _dicFieldEditor.TryGetValue(fieldName, out fieldEditor);
            if (fieldEditor != null)
            {
                return fieldEditor.HasError;
            }
            return false;
        }
        /// <summary>
        /// Returns the validation errors of the specified field.
        /// </summary>
        /// <returns>A collection with errors; otherwise, <c>null</c>.</returns>
        public ReadOnlyObservableCollection<ValidationError> ValidationErrors(string fieldName)
        {
            FieldEditor fieldEditor;
            // An unknown field name returns null.
            _dicFieldEditor.TryGetValue(fieldName, out fieldEditor);
            if (fieldEditor != null)
            {
                return fieldEditor.ValidationErrors;
            }
            return null;
        }
        /// <summary>
        /// Estimates the label width as 7 pixels per character of the longest label among writable
        /// fields, so a 10-character label gives 70. Boolean fields are skipped unless IsForFilter
        /// is set, and the labels come from Application.Current.Resources, not from this control's
        /// resources.
        /// </summary>
        private int GetMaxLeftMargin(Dictionary<string, IField> viewFields)
        {
            int maxLeftMargin = 0;
            foreach (Field field in viewFields.Values)
            {
                if (field.AllowWrite)
                {
                    if (field.FieldType.Type != typeof(Boolean) || IsForFilter)
                    {
                        if (maxLeftMargin < ResourcesManager.GetLabel(System.Windows.Application.Current.Resources, field).Length)
                        {
                            maxLeftMargin = ResourcesManager.GetLabel(System.Windows.Application.Current.Resources, field).Length;
                        }
                    }
                }
            }
            return maxLeftMargin * 7;
        }
        /// <summary>
        /// Returns a value that indicates whether the field has changed.
        /// </summary>
        public bool IsChanged(string fieldName)
        {
            FieldEditor fieldEditor;
            _dicFieldEditor.TryGetValue(fieldName, out fieldEditor);
            if (fieldEditor != null)
            {
                return fieldEditor.IsChanged;
            }
            return false;
        }
        /// <summary>
        /// Returns a value that indicates whether any of the fields has changed.
        /// </summary>
        public bool IsChanged(List<string> fieldsToCheck)
        {
            // ORs the flags of every listed field, skipping unknown names, so an empty list gives
            // false.
            bool result = false;
            FieldEditor fieldEditor;
            foreach (var fieldName in fieldsToCheck)
            {
                _dicFieldEditor.TryGetValue(fieldName, out fieldEditor);
                if (fieldEditor != null)
                {
                    result |= fieldEditor.IsChanged;
                }
            }
            return result;
        }
        /// <summary>
        /// Update Element with Source Trigger to Explicit level
        /// </summary>
        public void UpdateExplicitElement()
        {
            // With the default Explicit trigger, nothing typed into the editors reaches Element
            // until this runs.
            foreach (FieldEditorItem fieldEditor in _dicFieldEditor.Values)
            {
                fieldEditor.UpdateExplicitElement();
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Get the value of a control according to Name of this.Field
        /// </summary>
        /// <param name="fieldName">Name of one field</param>
        public object GetValue(string fieldName)
        {
            FieldEditor fieldEditor = null;
            // Unlike the query methods, an unknown name here throws, with the localized text
            // stored under fieldsEditorGetValueError in this control's resources.
            if (_dicFieldEditor.ContainsKey(fieldName))
            {
                _dicFieldEditor.TryGetValue(fieldName, out fieldEditor);
            }
            if (fieldEditor != null)
            {
                return fieldEditor.GetValue();
            }
            else
            {
                throw new Exception((string)this.Resources["fieldsEditorGetValueError"]);
            }
        }
        /// <summary>
        /// Get the reference FieldEditor of a field.
        /// </summary>
        /// <param name="fieldName">Name of one field</param>
        public FieldEditor GetFieldEditor(string fieldName)
        {
            FieldEditor fieldEditor = null;
            // An unknown name throws, with the text under fieldsEditorGetFiledEditorError.
            if (_dicFieldEditor.ContainsKey(fieldName))
            {
                _dicFieldEditor.TryGetValue(fieldName, out fieldEditor);
            }
            if (fieldEditor != null)
            {
                return fieldEditor;
            }
            else
            {
                throw new Exception((string)this.Resources["fieldsEditorGetFiledEditorError"]);
            }
        }
        /// <summary>
        /// Focus the first control
        /// </summary>
        public void SetFirstControlFocused()
        {
            if (_firstFieldEditor != null)
            {
                _firstFieldEditor.SetChildFocused();
            }
        }
        /// <summary>
        /// Focus the control of the field name
        /// </summary>
        public void SetControlFocused(string fieldName)
        {
            FieldEditor fieldEditor;
            _dicFieldEditor.TryGetValue(fieldName, out fieldEditor);
            if (fieldEditor != null)
            {
                fieldEditor.SetChildFocused();
            }
        }
        /// <summary>
        /// Answers a FieldEditorItem: the names of the referenced type's default view, shown for a
        /// reference field.
        /// </summary>
        public IEnumerable<string> GetReferenceFieldNames(string fieldName)
        {
            // Takes the field's type as an IReference and returns the view of the type it refers
            // to; a non-reference field makes the cast throw.
            return ((IReference)_entityType.GetField(fieldName).FieldType).RefType.GetView();
        }
        /// <summary>
        /// Answers a FieldEditorItem: the elements the reference field's picker offers for the
        /// edited element.
        /// </summary>
        public System.Collections.IEnumerable GetReferenceSelection(string fieldName)
        {
            // The picker is given the edited element and the field name and returns the elements
            // to offer.
            return ((IReference)_entityType.GetField(fieldName).FieldType).Picker.GetElements(_element, fieldName);
        }
        #endregion
        #region Event Handlers
        void FieldsEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // Without an EntityType nothing is built, and a later Loaded event can still build the
            // grid, because _isCreated stays false until then.
            if (EntityType != null)
            {
                if (!_isCreated && _dicFieldEditor.Count == 0)
                {
                    CreateFieldsEditor();
                    RowDefinition rowDefinition;
                    foreach (FieldEditorItem fieldEditor in _dicFieldEditor.Values)
                    {
                        rowDefinition = new RowDefinition();
                        rowDefinition.Height = new GridLength(fieldEditor.ControlHeight);
                        this.gridFieldsEditor.RowDefinitions.Add(rowDefinition);
                        this.gridFieldsEditor.Children.Add(fieldEditor);
                        fieldEditor.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        fieldEditor.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        // Each editor goes into the row just added, at index Count - 1, so the
                        // rows follow the enumeration order of the dictionary's values.
                        Grid.SetRow(fieldEditor, this.gridFieldsEditor.RowDefinitions.Count - 1);
                    }
                    // A trailing row named "out" follows the editor rows and holds no editor.
                    RowDefinition rowDefinitionOut = new RowDefinition();
                    rowDefinitionOut.Name = "out";
                    rowDefinitionOut.Height = new GridLength();
                    this.gridFieldsEditor.RowDefinitions.Add(rowDefinitionOut);
                    _isCreated = true;
                }
            }
        }
        #endregion
    }
}
