using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dradetro.FieldValues.Gui
{
	/// <summary>
	/// Holds the value converter, its parameter and the validation rules of a field type.
	/// </summary>
	public class FieldTypeManager : IFieldTypeManager
	{
		#region Private properties.

		private IValueConverter _converter;
		private object _converterParameter;
		private Collection<ValidationRule> _validationRules;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="FieldTypeManager"/> class.
		/// </summary>
		public FieldTypeManager()
		{
			_validationRules = new Collection<ValidationRule>();
		}

		/// <summary>
		/// FieldTypeManager constructor. This has a value converter.
		/// </summary>
		/// <param name="converter"></param>
		public FieldTypeManager(IValueConverter converter):this()
		{
			_converter = converter;
		}

		/// <summary>
		/// FieldTypeManager constructor. This has a value converter and the parameter.
		/// </summary>
		/// <param name="converter"></param>
		/// <param name="converterParameter"></param>
		public FieldTypeManager(IValueConverter converter, object converterParameter):this()
		{
			_converter = converter;
			_converterParameter = converterParameter;
		}
		
		/// <summary>
		/// FieldTypeManager constructor. This has a validation rule.
		/// </summary>
		/// <param name="validationRule"></param>
		public FieldTypeManager(ValidationRule validationRule):this()
		{
			_validationRules.Add(validationRule);
		}

		public IValueConverter Converter
		{
			get { return _converter; }
			set { _converter = value; }
		}

		public object ConverterParameter
		{
			get { return _converterParameter; }
			set { _converterParameter = value; }
		}

		public Collection<ValidationRule> ValidationRules
		{
			get { return _validationRules; }
			// Replaces the whole collection; rules held by the old one are no longer applied
			// through this manager.
			set { _validationRules = value; }
		}
	}
}
