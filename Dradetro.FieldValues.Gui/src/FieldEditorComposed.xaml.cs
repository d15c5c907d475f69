/*
 * User control that pairs a left and a right field editor sharing one element and one field. Most
 * setters keep the value in a field here and copy it to both editors at once, while the binding
 * names reach the editors only when the control loads. HasError combines both editors, but the
 * validation errors, the value and IsNotToValidate come from the right editor alone.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Gui
{
	/// <summary>
	/// Interaction logic for FieldEditorComposed.xaml
	/// </summary>
	public partial class FieldEditorComposed
	{
		#region Public Properties

		/// <summary>
		/// Stored only. UserControl_Loaded passes it to the left editor's BindingValue, so a change
		/// made after loading does not reach that editor.
		/// </summary>
		public string LeftBinding
		{
			get { return _leftBinding; }
			set { _leftBinding = value; }
		}

		public string RightBinding
		{
			get { return _rightBinding; }
			set { _rightBinding = value; }
		}

		public IField Field
		{
			get { return _field; }
			set 
			{ 
				_field = value;
				leftFieldEditor.Field = _field;
				rightFieldEditor.Field = _field;
			}
		}

		public int ControlHeight
		{
			get { return _controlHeight; }
			set 
			{
				_controlHeight = value;
				rightFieldEditor.ControlHeight = _controlHeight;			
				leftFieldEditor.ControlHeight = _controlHeight;
			}
		}

		public object ConverterParameter
		{
			get { return _converterParameter; }
			set 
			{
				_converterParameter = value;
				rightFieldEditor.ConverterParameter = _converterParameter;
				leftFieldEditor.ConverterParameter = _converterParameter;
			}
		}


		/// <summary>
		/// True when either editor reports an error.
		/// </summary>
		public Boolean HasError
		{
			get 
			{ 
				if(rightFieldEditor.HasError || leftFieldEditor.HasError)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Only the right editor's errors are listed here. An error in the left editor is counted
		/// by HasError but does not appear in this collection.
		/// </summary>
		public ReadOnlyObservableCollection<ValidationError> ValidationErrors
		{
			get 
			{ 
				return rightFieldEditor.ValidationErrors;
			}
		}

		public int VerticalDistance
		{
			get { return _verticalDistance; }
			set 
			{
				_verticalDistance = value;
				rightFieldEditor.VerticalDistance = _verticalDistance;
				leftFieldEditor.VerticalDistance = _verticalDistance;
			}
		}

		public Boolean AllowBinding
		{
			get { return _allowBinding; }
			set 
			{
				_allowBinding = value;
				rightFieldEditor.AllowBinding = _allowBinding;
				leftFieldEditor.AllowBinding = _allowBinding;
			}
		}

		/// <summary>
		/// No backing field: the getter reads the right editor and the setter writes both.
		/// </summary>
		public Boolean IsNotToValidate
		{
			get { return rightFieldEditor.IsNotToValidate; }
			set 
			{
				rightFieldEditor.IsNotToValidate = value;
				leftFieldEditor.IsNotToValidate = value;
			}
		}

		public Boolean AllowNull
		{
			get { return _allowNull; }
			set 
			{
				_allowNull = value;
				rightFieldEditor.AllowNull = _allowNull;
				leftFieldEditor.AllowNull = _allowNull;
			}
		}

		/// <summary>
		/// Sets the left editor's LeftMargin. RightFieldEditorMargin likewise sets the right
		/// editor's LeftMargin, not a right margin.
		/// </summary>
		public int LeftFieldEditorMargin
		{
						get { return _leftFieldEditorMargin; }
			set 
			{ 
				_leftFieldEditorMargin = value;
				leftFieldEditor.LeftMargin = value;
			}
		}

		public int RightFieldEditorMargin
		{
			get { return _rightFieldEditorMargin; }
			set 
			{
				_rightFieldEditorMargin = value;
				rightFieldEditor.LeftMargin = value;
			}
		}

		/// <summary>
		/// Also becomes the DataContext at load time. An element set later reaches the editors but
		/// not the DataContext.
		/// </summary>
		public IFieldValues Element
		{
			get { return _element; }
			set 
			{ 
				_element = value; 
				leftFieldEditor.Element = _element;
				rightFieldEditor.Element = _element;
			}
		}

		public UpdateSourceTrigger UpdateSourceTrigger
		{
			get { return _updateSourceTrigger; }
			set
			{
				_updateSourceTrigger = value;
				rightFieldEditor.UpdateSourceTrigger = _updateSourceTrigger;
				leftFieldEditor.UpdateSourceTrigger = _updateSourceTrigger;
			}
		}

		public BindingMode BindingMode
		{
			get { return _bindingMode; }
			set
			{
				_bindingMode = value;
				rightFieldEditor.BindingMode = _bindingMode;
				leftFieldEditor.BindingMode = _bindingMode;
			}
		}

		public Boolean IsReadOnly
		{
			get { return _isReadOnly; }
			set
			{
				_isReadOnly = value;
				rightFieldEditor.IsReadOnly = _isReadOnly;
				leftFieldEditor.IsReadOnly = _isReadOnly;
			}
		}

		public Boolean AlllowLabel
		{
			get { return _allowLabel; }
			set
			{
				_allowLabel = value;
				rightFieldEditor.AlllowLabel = _allowLabel;
				leftFieldEditor.AlllowLabel = _allowLabel;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Casts the right editor's value to IFieldValues, so a value of any other type throws
		/// InvalidCastException.
		/// </summary>
		public IFieldValues GetValue()
		{
			return (IFieldValues)rightFieldEditor.GetValue();
		}
		#endregion
		#region Constructors

		public FieldEditorComposed()
		{
			InitializeComponent();
			// The fields are assigned directly, not through the properties, so these defaults are
			// what the getters report. The editors receive a value only when a property is set.
			_rightBinding = string.Empty;
			_leftBinding = string.Empty;
			_isReadOnly = false;
			_updateSourceTrigger = UpdateSourceTrigger.Explicit;
			_bindingMode = BindingMode.TwoWay;
			_allowBinding = true;
			_allowNull = false;
		}

		#endregion

		#region Load Controls
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Binding names are applied here rather than in their setters, so they must be set
			// before the control is loaded.
			rightFieldEditor.BindingValue = _rightBinding;
			leftFieldEditor.BindingValue = _leftBinding;
			DataContext = Element;
		}
		#endregion

		#region Class Members
		private IField _field;
		private IFieldValues _element;
		private string _leftBinding;
		private string _rightBinding;
		private int _leftFieldEditorMargin;
		private int _rightFieldEditorMargin;
		private Boolean _allowBinding;
		private Boolean _allowNull;
		private BindingMode _bindingMode;
		private UpdateSourceTrigger _updateSourceTrigger;
		private int _controlHeight;
		private int _verticalDistance;
		private Object _converterParameter;
		private Boolean _isReadOnly;
		private bool _allowLabel;
		#endregion

	}
}
