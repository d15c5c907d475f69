/*
 * Pairs a comparison operator's name, symbol and display label with a caller-supplied delegate
 * that does the actual comparison of two values.
 */
namespace Dradetro.FieldValues.Base
{
	public class ConditionOperator
	{
		public delegate bool VerifyDelegate(object leftValue, object rightValue);

		string _symbol;
		string _name;
		string _label;

		public VerifyDelegate VerifyCallback;

		public ConditionOperator (string name, string symbol, string label)
		{
			_symbol = symbol;
			_name = name;
			_label = label;
		}

		public string Symbol
		{
			get { return _symbol; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string Label
		{
			get { return _label; }
			set { _label = value; }
		}

		/// <summary>
		/// Forwards to VerifyCallback, which must be assigned first; with no callback set this call
		/// throws NullReferenceException.
		/// </summary>
		public bool Verify(object leftValue, object rightValue)
		{
			return VerifyCallback(leftValue, rightValue);
		}

		public override string ToString()
		{
			return _label;
		}
	}
}
