/*
 * Nullable counterpart of FTDouble: double? values defaulting to null, with the same inclusive
 * bounds, Verify and throwing Validate.
 */
using System;

namespace Dradetro.FieldValues.Base
{
	[Serializable]
	public class FTDoubleNullable : IFieldType, IFTNum<double>
	{
		double _min;
		double _max;
		int _maxDoublePlaces;

		public FTDoubleNullable()
			: this(double.MinValue, double.MaxValue)
		{

		}

		public FTDoubleNullable(double min, double max)
		{
			_min = min;
			_max = max;
		}

		public double Min
		{
			get { return _min; }
		}

		public double Max
		{
			get { return _max; }
		}

		public bool Verify(double value)
		{
			return value <= Max && value >= Min;
		}

		public int MaxDoublePlaces
		{
			get { return _maxDoublePlaces; }
			set { _maxDoublePlaces = value; }
		}

		#region IFieldType Members

		public string Name
		{
			get { return "double?"; }
		}

		public Type Type
		{
			get { return typeof(double?); }
		}

		public object Default
		{
			get { return default(double?); }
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
			// This cast accepts null or a boxed double; any other type throws
			// InvalidCastException.
			double? val = (double?)value;

			// A null value skips both range checks, so with bounds 0..10 null passes while 11
			// throws the upper-bound FVException.
			if (val < _min && val != null)
			{
				throw new FVException(string.Format(Resource.ValueBigger, _min));
			}

			if (val > _max && val != null)
			{
				throw new FVException(string.Format(Resource.ValueSmaller, _max));
			}
		}
		#endregion
	}
}
