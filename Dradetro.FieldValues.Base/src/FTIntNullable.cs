/*
 * Nullable counterpart of FTInt: values are int? defaulting to null, with the same inclusive
 * bounds, though Verify itself takes a plain int.
 */
using System;

namespace Dradetro.FieldValues.Base
{
	[Serializable]
	public class FTIntNullable : IFieldType, IFTNum<int>
	{
		int _min;
		int _max;

		public FTIntNullable()
			: this(int.MinValue, int.MaxValue)
		{
		}

		public FTIntNullable(int min, int max)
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
			get { return "int?"; }
		}

		public Type Type
		{
			get { return typeof(int?); }
		}

		public virtual object Default
		{
			get { return default(int?); }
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
			int? val = (int?)value;

			// Null skips both range checks, so with bounds 1..5 null passes, 0 throws the
			// lower-bound FVException and 6 throws the upper one.
			if (val < _min && val!=null)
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
