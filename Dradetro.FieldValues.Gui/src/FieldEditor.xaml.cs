/*
 * Pairs a label with an inner field control (ftControl) for editing one IField of an IFieldValues
 * element. Both sit in a grid whose spacer rows and columns are sized by the distance, margin and
 * height properties. Most public properties and methods pass straight through to ftControl, so
 * binding, validation and value handling live there. Field should be set before the control loads:
 * on the first Loaded with a field present, the label text, foreground and visibility are worked
 * out and DataContext is set to Element. After that, _isCreated stops the work from repeating.
 * Subclasses supply reference data by overriding the two virtual methods at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections;


namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// Interaction logic for FieldEditor.xaml
    /// </summary>
    public partial class FieldEditor : UserControl
    {
        /// <summary>
        /// Kept here as well as in ftControl because the Loaded handler needs it to build the label
        /// text.
        /// </summary>
        private IField _field;
        private bool _alllowLabel;
        private LayoutView _layoutView;
        /// <summary>
        /// Width given back to the label column when AlllowLabel turns labels on again while that
        /// column is at zero.
        /// </summary>
        private int _labelDefaultWidth = 70;
        /// <summary>
        /// Only the value the getter returns. The grid row, label and ftControl heights change only
        /// when ControlHeight is set.
        /// </summary>
        private double _controlHeight = 25;
        private int _leftMargin;
        private int _verticalDistance;
        private int _horizontalDistance;
        /// <summary>
        /// Set once the label has been built in Loaded. A later Loaded event, such as after the
        /// control is re-added to the visual tree, then does not rebuild it.
        /// </summary>
        private bool _isCreated;
        /// <summary>
        /// Text given through LabelContent. The Loaded handler writes it back over the label it
        /// computes, so a value set before loading is not lost.
        /// </summary>
        private string _labelContent = string.Empty;

        public FieldEditor()
        {
            InitializeComponent();
            _alllowLabel = true;
            _isCreated = false;
            
            // The ResourceDictionary indexer yields null for a missing key. In that case the label
            // falls back to a fixed font size of 11.
            object resource = Application.Current.Resources["baseStyle"];

            if (resource != null)
            {
                this.lblField.Style = (Style)resource;
            }
            else
            {
                this.lblField.FontSize = 11;
            }
        }

        //Events
        private void FieldEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a field there is nothing to label. The flag stays false, so a later Loaded
            // can still do the work once Field is set.
            if ((_field != null) && (!_isCreated))
            {
                //load label and style forground
                SolidColorBrush resource= (SolidColorBrush)Application.Current.Resources["LabelForegroundBrush"];

                if(resource!=null)
                {
                   this.lblField.Foreground = resource;
                }

                // With no binding path, the label names the field itself. With a path, the last
                // dotted segment is looked up on the type the field refers to; e.g.
                // "Customer.Address.City" gives "City". A path without a dot gives LastIndexOf -1,
                // so the whole string is used. That branch needs the field's type to be an
                // FTReference, or the cast throws.
                if (this.BindingValue == string.Empty)
                {
                    this.lblField.Content = ResourcesManager.GetLabel(Application.Current.Resources, _field) + ":";
                }
                else
                {
                    string fieldName = this.BindingValue.Substring(this.BindingValue.LastIndexOf('.') + 1);
                    IField field = ((Base.FTReference)_field.FieldType).RefType.GetField(fieldName);
                    this.lblField.Content = ResourcesManager.GetLabel(Application.Current.Resources, field) + ":";
                }

                // An explicit LabelContent wins over the generated text.
                if (!(string.IsNullOrEmpty(_labelContent)))
                {
                    lblField.Content = _labelContent;
                }

                // A bool field that is bound and may not be null gets no visible label.
                if ((_field.FieldType.Name == "bool") && (!this.AllowNull) && (this.AllowBinding))
                {
                    lblField.Visibility = Visibility.Collapsed;                    
                }

                // The child controls inherit Element, read from ftControl, as their data context.
                this.DataContext = this.Element;

                _isCreated = true;
            }
        }

        public System.Windows.Media.SolidColorBrush LabelForeground
        {
            get
            {
                return ftControl.LabelForeground;
            }
            set
            {
                ftControl.LabelForeground = value;
            }
        }

        public string LabelContent
        {
            get
            {
                // Returns an empty string before the label part exists.
                if (this.lblField == null)
                {
                    return string.Empty;
                }
                else
                {
                    return this.lblField.Content.ToString();
                }
            }
            set
            {
                if (this.lblField != null)
                {
                    this.lblField.Content = value;
                }

                // Stored even when applied directly, so the Loaded handler can put it back after
                // generating its own label.
                _labelContent = value;
            }
        }

        public string BindingValue
        {
            get
            {
                return ftControl.BindingValue;
            }
            set
            {
                ftControl.BindingValue = value;
            }
        }

        public bool IsChanged
        {
            get
            {
                return ftControl.IsChanged;
            }
        }

        public bool AllowNull
        {
            get
            {
                return ftControl.AllowNull;
            }
            set
            {
                ftControl.AllowNull = value;
            }
        }

        public bool AllowBinding
        {
            get
            {
                return ftControl.AllowBinding;
            }
            set
            {
                ftControl.AllowBinding = value;
            }
        }

        public LayoutView LayoutView
        {
            get
            {
                // Only stored here; FieldEditorItem sets it to List.
                return _layoutView;
            }
            set
            {
                _layoutView = value;
            }
        }

        public IFieldValues Element 
        {
            get
            {
                return ftControl.Element;
            }
            set
            {
                ftControl.Element = value;
            }
        }

        public IField Field
        {
            get
            {
                return _field;
            }
            set
            {
                _field = value;
                ftControl.Field = _field;
            }
        }

        public int LeftMargin
        {
            get
            {
                return _leftMargin;
            }
            set
            {
                _leftMargin = value;
                // A zero margin also collapses the column after the label, removing the gap
                // between label and control. A later nonzero value widens only labelColumn.
                if (_leftMargin == 0)
                {
                    afterlabelColumn.Width = new GridLength(0);
                }

                labelColumn.Width = new GridLength(_leftMargin);
            }
        }

        public int VerticalDistance
        {
            get
            {
                return _verticalDistance;
            }
            set
            {
                // The same value pads above and below, so 5 adds 10 units of height around the
                // control row.
                _verticalDistance = value;
                topRow.Height = new GridLength(_verticalDistance);
                bottomRow.Height = new GridLength(_verticalDistance);
            }
        }

        public int HorizontalDistance
        {
            get
            {
                return _horizontalDistance;
            }
            set
            {
                // The same value pads left and right, so 8 adds 16 units of width around the
                // content.
                _horizontalDistance = value;
                leftColumn.Width = new GridLength(_horizontalDistance);
                rightColumn.Width = new GridLength(_horizontalDistance);                
            }
        }

        public double ControlHeight
        {
            get
            {
                return _controlHeight;
            }
            set
            {
                // The row and label take the full height, while ftControl is 5 smaller; e.g. 25
                // gives a control 20 high.
                _controlHeight = value;
                containerRow.Height =  new GridLength(_controlHeight);                
                lblField.Height = _controlHeight;
                ftControl.Height = _controlHeight-5;
            }
        }

        public bool AlllowLabel
        {
            get
            {
                return _alllowLabel;
            }
            set
            {
                _alllowLabel = value;

                // Hiding only zeroes the label column. Showing again restores the default 70 only
                // when the column is at zero, so a width set through LeftMargin survives. For
                // example, LeftMargin 0 followed by AlllowLabel true gives 70.
                if (!_alllowLabel)
                {

                    labelColumn.Width = new GridLength(0);
                }
                else
                {
                    if (labelColumn.Width == new GridLength(0))
                    {
                        labelColumn.Width = new GridLength(_labelDefaultWidth);
                    }
                }
               
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return ftControl.IsReadOnly;
            }
            
            set
            {
                ftControl.IsReadOnly = value;               
            }
        }

        public System.Windows.Controls.Control ControlChild
        {
            get
            {
                return ftControl.ControlChild;
            }
        }

        

        public object ConverterParameter
        {
            get
            {
                return  ftControl.ConverterParameter;
            }
            set
            {
                ftControl.ConverterParameter = value;
            }
        }

        public System.Windows.Data.IValueConverter Converter
        {
            get
            {
                return ftControl.Converter;
            }
            set
            {
                ftControl.Converter = value;
            }
        }

        public System.Windows.Data.BindingMode BindingMode
        {
            get
            {
                return ftControl.BindingMode;
            }
            set
            {
                ftControl.BindingMode = value;
            }
        }

        public bool IsNotToValidate
        {
            get
            {
                return ftControl.IsNotToValidate;
            }
            set
            {
                ftControl.IsNotToValidate = value;
            }
        }

        public System.Windows.Data.UpdateSourceTrigger UpdateSourceTrigger
        {
            get
            {
                return ftControl.UpdateSourceTrigger;
            }
            set
            {
                ftControl.UpdateSourceTrigger = value;
            }
        }

        public bool HasError
        {
            get
            {
                return ftControl.HasError;
            }
        }

        public ReadOnlyObservableCollection<ValidationError> ValidationErrors
        {
            get
            {
                return ftControl.ValidationErrors;
            }
        }

        //Methodss
        public void UpdateReferences()
        {
            ftControl.UpdateReferences();
        }

        public void SetStringValue(string value)
        {
            ftControl.SetStringValue(value);
        }

        public object GetValue()
        {
            return ftControl.GetControlValue();
        }

        public void UpdateExplicitElement()
        {
            ftControl.UpdateExplicitElement();
        }

        public void SetChildFocused()
        {
            this.ftControl.SetChildFocused();
        }

        //reference
        protected virtual IEnumerable GetReferenceSelection()
        {
            // The base editor has no source of reference data. A subclass such as FieldEditorItem
            // must override both methods before anything asks for that data.
            throw new NotSupportedException();
        }

        protected virtual IEnumerable<string> GetReferenceFieldNames()
        {
            throw new NotSupportedException();
        }

        

        
    }
}
