/*
 * Field type for float values within an inclusive [Min, Max] range, the full float range by
 * default, with a default of 0f. Verify returns whether a value fits, while Validate throws
 * FVException instead.
 */
using System;

namespace Dradetro.FieldValues.Base
{
    [Serializable]
    public class FTFloat : IFieldType, IFTNum<float>
    {
        float _min;
        float _max;
        
        public FTFloat() : this(float.MinValue, float.MaxValue)
        {
        }

        public FTFloat(float min,float max)
        {
            _min = min;
            _max = max;
        }

        public float Min
        {
            get { return _min; }
        }

        public float Max
        {
            get { return _max; }
        }

        public bool Verify(float value)
        {
            return value <= Max && value >= Min;
        }

        #region IFieldType Members

        public string Name
        {
            get { return "float"; }
        }

        public Type Type
        {
            get { return typeof(float); }
        }

        public object Default
        {
            get { return 0f; }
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
            // Requires a boxed float: a boxed double such as 1.5 throws InvalidCastException even
            // when it is in range.
            float val = (float)value;

			// Bounds are inclusive: with range 0..1, 1f passes and 1.01f fails the second check;
			// NaN fails neither.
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
