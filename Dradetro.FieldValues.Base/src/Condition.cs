/*
 * Represents one filter condition that compares a field of an IFieldValues element with either a
 * constant or another field of the same element, and renders the condition as text. Verify reads
 * the left value by FieldName, picks the right value according to ValueIsField, and hands both to
 * the ConditionOperator, which decides the result. ToString builds a bracketed label, then the
 * operator text, then the value rendered according to its runtime type. It prefers FormatedValue
 * whenever that is not the empty string, and it adds a NOT prefix when the inherited IsNot flag is
 * set.
 */
using System.Windows.Media;
using System;

namespace Dradetro.FieldValues.Base
{
    public class Condition : Filter
	{
		private string			_fieldName;
		private string			_labelValue;
		/// <summary>
		/// The empty string means there is no display text, and ToString then renders _value
		/// itself.
		/// </summary>
		private string			_formatedValue;
		private ConditionOperator	_operator;
		/// <summary>
		/// Holds either a literal comparison value or, when _valueIsField is true, the name of the
		/// second field to read.
		/// </summary>
		private object			_value;
		private bool			_valueIsField;


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="fieldName">field's name</param>
		/// <param name="labelValue">label of value</param>
		/// <param name="oper">comparison operator</param>
		/// <param name="value">comparison value</param>
		/// <param name="valueIsField">if the value parameter is the field name</param>
		public Condition( string fieldName, string labelValue, ConditionOperator oper, 
						  object value, bool valueIsField )
		{
			_fieldName   = fieldName;
			_operator    = oper;
			_value       = value;
			_valueIsField= valueIsField;
			_labelValue  = labelValue;
			// Starts empty, which ToString treats as having no display text.
			_formatedValue = string.Empty;
		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="fieldName">field's name</param>
		/// <param name="labelValue">label of value</param>
		/// <param name="oper">comparison operator</param>
		/// <param name="value">comparison value</param>
		public Condition( string fieldName, string labelValue, ConditionOperator oper, object value )
			: this ( fieldName, labelValue, oper, value, false )
		{
		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="fieldName">field's name</param>
		/// <param name="labelValue">label of value</param>
		/// <param name="oper">comparison operator</param>
		/// <param name="value">comparison value</param>
		/// <param name="formatedValue">formated value for display</param>
		public Condition( string fieldName, string labelValue, ConditionOperator oper, object value, string formatedValue )
			: this ( fieldName, labelValue, oper, value, false )
		{
			// This overload always passes valueIsField as false, so the formatted text only ever
			// describes a literal value.
			_formatedValue = formatedValue;
		}


		public string FieldName
		{
			get 
			{
				return _fieldName;
			}
			set
			{
				_fieldName = value;
			}
		}


		public string LabelValue
		{
			get 
			{
				return _labelValue;
			}
			set
			{
				_labelValue = value;
			}
		}


		public ConditionOperator Operator
		{
			get 
			{
				return _operator;
			}
			set
			{
				_operator = value;
			}
		}


		public string FormatedValue
		{
			get 
			{
				return _formatedValue;
			}
			set
			{
				_formatedValue = value;
			}
		}


		public object Value
		{
			get 
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}


		public bool ValueIsField
		{
			get 
			{
				return _valueIsField;
			}
			set
			{
				_valueIsField = value;
			}
		}


		/// <summary>
		/// Verifies the element of interest for a given condition.
		/// </summary>
		/// <returns>should return true if the filter's condition is statisfied, false otherwise</returns>
		public override bool Verify( IFieldValues element )
		{
			Object v1 = element.Get<Object>( _fieldName );
			Object v2;
			// For a field-to-field comparison, _value must be a string naming that field, or the
			// cast throws InvalidCastException.
			if ( _valueIsField )
				v2 = element.Get<Object>( (string)_value );
			else
				v2 = _value;

			// The code does no comparison or null handling of its own and leaves both to the
			// operator.
			return _operator.Verify( v1, v2 );
		}


		/// <summary>
		/// Provides string representation of a condition.
		/// </summary>
		public override string ToString()
		{
			// The output starts as "[label] op ". For example, label Age with the int value 5
			// gives "[Age] " plus the operator text plus " 5".
			string conditionStr = "[" + _labelValue + "] " + _operator.ToString() + " ";

			// A value that names a field is shown in brackets, like the label, so it reads as a
			// field rather than a literal.
			if ( _valueIsField )
			{
				if ( _formatedValue != string.Empty )
					conditionStr += '\'' + _formatedValue.ToString() + '\'';
				else
					conditionStr += "[" + _value + "]";
			}
			else
			{
				// A null literal prints NULL, while strings and formatted values get single
				// quotes.
				if ( _value == null )
				{	
					if ( _formatedValue != string.Empty )
						conditionStr += '\'' + _formatedValue.ToString() + '\'';
					else
						conditionStr += "NULL"; 
				}
				else if ( typeof( string ).IsInstanceOfType( _value ) )
				{
					if ( _formatedValue != string.Empty )
						conditionStr += '\'' + _formatedValue.ToString() + '\'';
					else
						conditionStr += "'" + _value + "'"; 
				}
				else if ( typeof( DateTime ).IsInstanceOfType( _value ) )
				{
					if ( _formatedValue != string.Empty )
						conditionStr += '\'' + _formatedValue.ToString() + '\'';
					else
					{
						DateTime d = (DateTime)_value;
                        // Only the hour, minute and second are checked, so a value at midnight
                        // with nonzero milliseconds still prints the date alone. The # signs are
                        // literal characters in the format.
                        if ( d.Hour == 0 && d.Minute == 0 && d.Second == 0 )
						    conditionStr += d.ToString( "#yyyy-MM-dd#" ); 
                        else
                            conditionStr += d.ToString( "#yyyy-MM-dd HH:mm:ss#" ); 
                    }
				}
				else if ( typeof( System.Drawing.Color ).IsInstanceOfType( _value ) )
				{
					if ( _formatedValue != string.Empty )
						conditionStr += '\'' + _formatedValue.ToString() + '\'';
					else
					{
						System.Drawing.Color c = (System.Drawing.Color)_value;
						// Alpha is dropped, so an opaque pure red and a half-transparent pure red
						// both print RGB(255,0,0).
						conditionStr += string.Format( "RGB({0},{1},{2})", c.R, c.G, c.B );
					}
				}
				else if ( typeof( System.Windows.Media.Color ).IsInstanceOfType( _value ) )
				{
					if ( _formatedValue != string.Empty )
						conditionStr += '\'' + _formatedValue.ToString() + '\'';
					else
					{
						System.Windows.Media.Color c = (System.Windows.Media.Color)_value;
						// Uses the same RGB form as the System.Drawing branch, so both color types
						// print alike.
						conditionStr += string.Format( "RGB({0},{1},{2})", c.R, c.G, c.B );
					}
				}
				else if ( typeof( float ).IsInstanceOfType( _value ) )
				{
					if ( _formatedValue != string.Empty )
						conditionStr += '\'' + _formatedValue.ToString() + '\'';
					else
						conditionStr += _value.ToString().Replace( ',', '.' );
				}
				else if ( typeof( int ).IsInstanceOfType( _value ) )
				{
					if ( _formatedValue != string.Empty )
						conditionStr += '\'' + _formatedValue.ToString() + '\'';
					else
						conditionStr += _value.ToString();
				}
				else 
				{
					if ( _formatedValue != string.Empty )
						conditionStr += '\'' + _formatedValue.ToString() + '\'';
					else
						conditionStr += _value.ToString();
				}
			}

			// The prefix carries a leading space, giving " NOT [Age] ...".
			if ( this.IsNot )
				conditionStr = " NOT " + conditionStr;

			return conditionStr;
		}
	}
}
