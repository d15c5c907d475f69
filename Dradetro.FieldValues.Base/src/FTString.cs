/*
 * Field type for strings with an optional maximum length and a multiline display flag.
 */
using System;

namespace Dradetro.FieldValues.Base
{
	[Serializable]
	public class FTString : IFieldType
	{
		int _maxLen;
		bool _isMultiline;

		public FTString()
			: this(-1)
		{
		}

		public FTString(int maxLen)
			: this(maxLen, false)
		{
		}

		public FTString(int maxLen, bool isMultiline)
		{
			_maxLen = maxLen;
			// A non-positive length means no limit; values below -1 are made positive, so -50
			// becomes a 50-character limit, while 0 and -1 stay unlimited.
			if (_maxLen <= 0)
			{
				if (_maxLen < -1)
					  _maxLen = -_maxLen;
				_isMultiline = true;
			}
			_isMultiline = isMultiline;
		}

		public int MaxLength
		{
			get { return _maxLen; }
		}

		public bool IsMultiLine
		{
			get { return _isMultiline; }
			set { _isMultiline = value; }
		}


		#region IFieldType Members

		public string Name
		{
			get { return "string"; }
		}

		public Type Type
		{
			get { return typeof(string); }
		}

		public object Default
		{
			// Only a length of -1 is still negative here, giving null; 0 or a positive limit gives
			// the empty string.
			get { if (_maxLen<0) return null; else  return "";}
		}

		public bool IsReference
		{
			get { return false; }
		}

		public bool IsEnum
		{
			get { return false; }
		}

		public void Validate(object value)
		{
			string str = (string)value;

			// With a limit of 10, an 11-character string throws FVException, 10 characters pass,
			// and null always passes.
			if (_maxLen <= 0)
				return;

			if (str == null)
				return;

			if (str.Length > _maxLen)
			{
				throw new FVException(string.Format(Resource.TextLessThan, _maxLen));
			}
		}
		#endregion
	}
}
