/*
 * Field type for int values within an inclusive [Min, Max], the full int range by default, with a
 * default of 0. Name, Default and Validate are virtual, so a subclass can reuse the bounds under
 * another name or with added checks.
 */
using System;

namespace Dradetro.FieldValues.Base
{
	[Serializable]
	public class FTInt : IFieldType, IFTNum<int>
	{
		int _min;
		int _max;

		public FTInt()
			: this(int.MinValue, int.MaxValue)
		{
		}

		public FTInt(int min, int max)
		{
			_min = min;
			_max = max;
		}

		public int Min
		{
			get { return _min; }
		}

		public int Max
		{
			get { return _max; }
		}

		public bool Verify(int value)
		{
			return value <= Max && value >= Min;
		}

		#region IFieldType Members

		public virtual string Name
		{
			get { return "int"; }
		}

		public Type Type
		{
			get { return typeof(int); }
		}

		public virtual object Default
		{
			get { return default(int); }
		}

		public bool IsReference
		{
			get { return false; }
		}

		public bool IsEnum
		{
			get { return false; }
		}

		public virtual void Validate(object value)
		{
			// A boxed long, or null, throws here before any range check runs.
			int val = (int)value;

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
