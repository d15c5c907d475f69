/*
 * Field type for DateTime values whose default is default(DateTime), that is DateTime.MinValue;
 * Name is virtual so a subclass can report another name.
 */
using System;

namespace Dradetro.FieldValues.Base
{
	[Serializable]
	public class FTDateTime : IFieldType
	{
		public FTDateTime()
		{
		}

		#region IFieldType Members

		public virtual string Name
		{
			get { return "dateTime"; }
		}

		public Type Type
		{
			get { return typeof(DateTime); }
		}

		public object Default
		{
			get { return default(DateTime); }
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
            // Only the unboxing cast checks the value; no range applies.
            DateTime d = (DateTime)value;
        }


        #endregion
    }
}
