/*
 * Field type for double values within inclusive [Min, Max] bounds, the full double range by
 * default, with a default of 0.0. Verify returns a bool, while Validate throws FVException.
 */
using System;

namespace Dradetro.FieldValues.Base
{
	[Serializable]
	public class FTDouble : IFieldType, IFTNum<double>
	{
		double _min;
		double _max;
		int _maxDoublePlaces;

		public FTDouble()
			: this(double.MinValue, double.MaxValue)
		{

		}

		public FTDouble(double min, double max)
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
			get { return "double"; }
		}

		public Type Type
		{
			get { return typeof(double); }
		}

		public object Default
		{
			get { return 0.0; }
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
			// Requires a boxed double; a boxed float or int throws InvalidCastException.
			double val = (double)value;

			// NaN compares false against both bounds, so it passes both checks.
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
