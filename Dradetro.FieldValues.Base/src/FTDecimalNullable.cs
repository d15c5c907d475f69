/*
 * Nullable counterpart of FTDecimal: the same inclusive [Min, Max] bounds, Verify and throwing
 * Validate, but values are decimal? and the default is null.
 */
using System;

namespace Dradetro.FieldValues.Base
{
	[Serializable]
	public class FTDecimalNullable : IFieldType, IFTNum<decimal>
	{
		decimal _min;
		decimal _max;
		int _maxDecimalPlaces;

		public FTDecimalNullable()
			: this(decimal.MinValue, decimal.MaxValue)
		{

		}

		public FTDecimalNullable(decimal min, decimal max)
		{
			_min = min;
			_max = max;
		}

		public decimal Min
		{
			get { return _min; }
		}

		public decimal Max
		{
			get { return _max; }
		}

		public bool Verify(decimal value)
		{
			return value <= Max && value >= Min;
		}

		public int MaxDecimalPlaces
		{
			get { return _maxDecimalPlaces; }
			set { _maxDecimalPlaces = value; }
		}

		#region IFieldType Members

		public string Name
		{
			get { return "decimal?"; }
		}

		public Type Type
		{
			get { return typeof(decimal?); }
		}

		public object Default
		{
			get { return default(decimal?); }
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
			// Null unboxes to an empty decimal?, and lifted comparisons against null are false, so
			// null passes both checks below; anything other than null or a boxed decimal throws
			// InvalidCastException.
			decimal? val = (decimal?)value;

			if (val < _min)
			{
				throw new FVException(string.Format(Resource.ValueBigger, _min));
			}

			if (val > _max)
			{
				throw new FVException(string.Format(Resource.ValueSmaller, _max));
			}
		}
		#endregion
	}
}
