/*
 * Field type for boolean values, defaulting to false.
 */
using System;

namespace Dradetro.FieldValues.Base
{
	[Serializable]
	public class FTBool : IFieldType
	{
		public FTBool()
		{
		}

		#region IFieldType Members

		public string Name
		{
			get { return "bool"; }
		}

		public Type Type
		{
			get { return typeof(bool); }
		}

		public object Default
		{
			get { return false; }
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
            // The unboxing cast is the only check: null, or any value that is not a boxed bool,
            // throws instead of passing.
            bool x = (bool)value;
        }
		#endregion
	}
}
